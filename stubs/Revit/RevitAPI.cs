// Stand-in for Autodesk.Revit.DB and Autodesk.Revit.Attributes (Revit's API, RevitAPI.dll; a CAD host, not rebuilt):
// documents, transactions that say what happens to them, and the attributes add-ins carry.
using System;

namespace Autodesk.Revit.Attributes
{
    public enum RegenerationOption { Manual }

    public enum TransactionMode { Manual, ReadOnly }

    [AttributeUsage(AttributeTargets.Class)]
    public class RegenerationAttribute : Attribute
    {
        public RegenerationAttribute(RegenerationOption option) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { }
    }
}

namespace Autodesk.Revit.DB
{
    public class Document
    {
        public Document(string title) { Title = title; }

        public string Title { get; }
    }

    public enum TransactionStatus { Uninitialized, Started, Committed, RolledBack }

    public class Transaction
    {
        private readonly Document _document;
        private string _name;
        private TransactionStatus _status;

        public Transaction(Document document) { _document = document; }

        public TransactionStatus Start(string name)
        {
            _name = name;
            return Set(TransactionStatus.Started);
        }

        public TransactionStatus Commit() => Set(TransactionStatus.Committed);

        public TransactionStatus RollBack() => Set(TransactionStatus.RolledBack);

        public TransactionStatus GetStatus() => _status;

        /// <summary>
        /// Every change of status is accepted and printed, so Commit or RollBack before Start
        /// succeeds in this stub, whereas Revit throws for a transaction that has not been started.
        /// </summary>
        private TransactionStatus Set(TransactionStatus status)
        {
            _status = status;
            Console.WriteLine($"transaction '{_name}' on {_document.Title}: {status}");
            return status;
        }
    }

    public class ElementSet { }

    public class CategorySet { }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class Room { }
}

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class Schema { }
}

/*
 * Supplies localized text to XAML through a markup extension. Key and default value arrive as
 * constructor arguments or property setters. ProvideValue then asks Ac.Mui.Localization for the
 * text, appends Postfix and can upper-case the result.
 */
using System;
using System.ComponentModel;
using System.Windows.Markup;

using System.Windows;
using Ac.Mui;
using Localization = Ac.Mui.Localization;
namespace FenleTra.T4RDock.Mui
{
   public class TranslateExtension : MarkupExtension
    {
        public TranslateExtension()
        {

        }
        public TranslateExtension(string key, string defaultValue)
        {
            _key = key;
            _defaultValue = defaultValue;
        }
        string _key;
        
        [ConstructorArgument("key")]
        public string Key { get => _key; set => _key = value; }
        string _defaultValue;
        
        [ConstructorArgument("defaultValue")]
        public string DefaultValue { get => _defaultValue; set => _defaultValue = value; }
        /// <summary>
        /// The empty default lets the concatenation add nothing when Postfix is never set.
        /// </summary>
        string _postfix = "";
        
        [ConstructorArgument("postfix")]
        public string Postfix { get => _postfix; set => _postfix = value; }

        public bool ToUpper { get; set;}
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // A null default selects the key-only overload; both branches append Postfix, so with
            // text "Save" and postfix ":" the result is "Save:".
            var str =_defaultValue != null ? Localization.GetString(_key, _defaultValue) + _postfix : Localization.GetString(_key) + _postfix;
            if (ToUpper)
            {
                // Runs after the postfix is appended, so the postfix is upper-cased too, using the
                // current culture.
                str = str.ToUpper();
            }
            return str;
        }

    }
}

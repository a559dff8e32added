/*
 * Fetches the news list once at construction, and only when a server connection is reported. No
 * connection or a null download result gives an empty list, and the list is never refreshed. Which
 * items were read is kept in the stored NewsFeedIdProvider: CheckIfNewsAvailable compares against
 * it and SaveNewsFeedList adds to it.
 */
using FenleTra.T4RDock.Data.DataProviders;
using FenleTra.T4RDock.Models;
using FenleTra.T4RDock.Models.BaseClasses;
using FenleTra.T4RDock.Models.Constants;
using FenleTra.T4RDock.Repositories;
using FenleTra.T4RDock.Services;
using FenleTra.T4RDock.Services.Utils;
using Prism.Events;
using System.Collections.Generic;
using System.Linq;

namespace FenleTra.T4RDock.UI.ViewModels
{
    public class NewsFeedViewModel : ViewModelBase
    {
        private readonly IRepository<NewsFeedIdProvider> _newsFeedIdsProvider;

        public NewsFeedViewModel(IEventAggregator eventAggregator, IRepository<NewsFeedIdProvider> newsFeedIdsProvider)
        {
            _newsFeedIdsProvider = newsFeedIdsProvider;
            News = InternetConnectionService.ServerConnectionAvailable()
                ? JsonDeserializer<List<NewsItemModel>>.DeserializeJsonFromUrl(AppStoreSourceConstants.GetNewsFeedUrl()) ?? new List<NewsItemModel>()
                : new List<NewsItemModel>();
        }

        public List<NewsItemModel> News { get; }

        public bool NewsAvailable { get; private set; }

        public void CheckIfNewsAvailable()
        {
            var read = _newsFeedIdsProvider.Load().ReadNewsIds;
            // True when at least one item's Id is missing from the read list; with no news it is
            // false.
            NewsAvailable = News.Any(n => !read.Contains(n.Id));
        }

        /// <summary>
        /// Marks the news shown as read.
        /// </summary>
        public void SaveNewsFeedList()
        {
            var ids = _newsFeedIdsProvider.Load();
            // Union keeps each id once: read [1,2] and news [2,3] give [1,2,3].
            ids.ReadNewsIds = ids.ReadNewsIds.Union(News.Select(n => n.Id)).ToList();
            _newsFeedIdsProvider.Save(ids);
        }
    }
}

// Stand-in for UCMA 5.0, namespace Microsoft.Rtc.Collaboration.Presence: only the members that SEFAUtil
// Server calls. What an endpoint publishes is kept by the platform's in-memory server for the owner.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.Rtc.Collaboration.Presence
{
    /// <summary>
    /// Values are the container ids that the relationship levels stand for.
    /// </summary>
    public enum PresenceRelationshipLevel
    {
        Unknown = -1,
        Everyone = 0,
        External = 100,
        Colleagues = 200,
        Workgroup = 300,
        Personal = 400,
        Blocked = 32000
    }

    public abstract class PresenceCategory
    {
        public abstract string CategoryName { get; }

        public abstract string GetCategoryDataXml();
    }

    public class CustomPresenceCategory : PresenceCategory
    {
        private readonly string categoryName;
        private readonly string categoryDataXml;

        public CustomPresenceCategory(string categoryName, string categoryDataXml)
        {
            this.categoryName = categoryName;
            this.categoryDataXml = categoryDataXml;
        }

        public override string CategoryName => categoryName;

        public override string GetCategoryDataXml()
        {
            return categoryDataXml;
        }
    }

    /// <summary>
    /// A category instance: the category, its instance id and the container it is published to.
    /// </summary>
    public class PresenceCategoryWithMetaData : PresenceCategory
    {
        private readonly PresenceCategory category;

        public PresenceCategoryWithMetaData(long instanceId, int containerId, PresenceCategory category)
        {
            InstanceId = instanceId;
            ContainerId = containerId;
            this.category = category;
        }

        public long InstanceId { get; }

        public int ContainerId { get; }

        public string Name => category.CategoryName;

        public override string CategoryName => category.CategoryName;

        public override string GetCategoryDataXml()
        {
            return category.GetCategoryDataXml();
        }

        internal bool IsSameInstance(PresenceCategoryWithMetaData other)
        {
            return Name == other.Name && InstanceId == other.InstanceId && ContainerId == other.ContainerId;
        }
    }

    public class LocalPresentityNotificationEventArgs : EventArgs
    {
        internal LocalPresentityNotificationEventArgs(IList<PresenceCategoryWithMetaData> categories)
        {
            AllCategories = new ReadOnlyCollection<PresenceCategoryWithMetaData>(categories);
        }

        public ReadOnlyCollection<PresenceCategoryWithMetaData> AllCategories { get; }
    }

    /// <summary>
    /// The owner's own presence: subscribe to the owner's categories, publish and delete instances.
    /// Each notification carries all of the owner's category instances.
    /// </summary>
    public class LocalOwnerPresence
    {
        private readonly LocalEndpoint endpoint;
        private bool subscribed;

        internal LocalOwnerPresence(LocalEndpoint endpoint)
        {
            this.endpoint = endpoint;
        }

        public event EventHandler<LocalPresentityNotificationEventArgs> PresenceNotificationReceived;

        public IAsyncResult BeginSubscribe(AsyncCallback userCallback, object state)
        {
            return Apm.Begin(() =>
            {
                if(!subscribed)
                {
                    endpoint.Owner.CategoriesChanged += Notify;
                    subscribed = true;
                }
                Notify();
            }, userCallback, state);
        }

        public void EndSubscribe(IAsyncResult result)
        {
            Apm.End(result);
        }

        public IAsyncResult BeginPublishPresence(IEnumerable<PresenceCategory> categories, AsyncCallback userCallback, object state)
        {
            return Apm.Begin(() =>
            {
                var owner = endpoint.Owner;
                owner.ChangeCategories(() =>
                {
                    foreach(PresenceCategoryWithMetaData category in categories)
                    {
                        owner.Categories.RemoveAll(c => c.IsSameInstance(category));
                        owner.Categories.Add(category);
                    }
                });
            }, userCallback, state);
        }

        public void EndPublishPresence(IAsyncResult result)
        {
            Apm.End(result);
        }

        public IAsyncResult BeginDeletePresence(IEnumerable<PresenceCategoryWithMetaData> categories, AsyncCallback userCallback, object state)
        {
            return Apm.Begin(() =>
            {
                var owner = endpoint.Owner;
                owner.ChangeCategories(() =>
                {
                    foreach(var category in categories)
                    {
                        owner.Categories.RemoveAll(c => c.IsSameInstance(category));
                    }
                });
            }, userCallback, state);
        }

        public void EndDeletePresence(IAsyncResult result)
        {
            Apm.End(result);
        }

        internal void Unsubscribe()
        {
            if(subscribed)
            {
                endpoint.Owner.CategoriesChanged -= Notify;
                subscribed = false;
            }
        }

        private void Notify()
        {
            PresenceNotificationReceived?.Invoke(this, new LocalPresentityNotificationEventArgs(endpoint.Owner.CategoriesSnapshot()));
        }
    }

    /// <summary>
    /// Changes to the member list of one of the owner's containers.
    /// </summary>
    public class ContainerUpdateOperation
    {
        internal readonly List<string> Added = new List<string>();
        internal readonly List<string> Deleted = new List<string>();

        public ContainerUpdateOperation(int containerId)
        {
            ContainerId = containerId;
        }

        public int ContainerId { get; }

        public void AddUri(string uri)
        {
            Added.Add(uri);
        }

        public void DeleteUri(string uri)
        {
            Deleted.Add(uri);
        }
    }

    public enum PublishOperation
    {
        Add,
        Update,
        Delete
    }

    public class NotificationItem<T>
    {
        internal NotificationItem(T item, PublishOperation operation)
        {
            Item = item;
            Operation = operation;
        }

        public T Item { get; }

        public PublishOperation Operation { get; }
    }
}

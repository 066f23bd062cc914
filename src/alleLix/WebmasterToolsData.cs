namespace PririTia.alleLix
{
    /// <summary>
    /// Data structure for a Webmastertools data source.
    /// </summary>
    public class WebmasterToolsDataSource : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null) { if (name != null) PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name)); }

        public string Text
        {
            get { return text; }
            set
            {
                if (text != value)
                {
                    text = value;
                    OnPropertyChanged("Text");
                }
            }
        }
        string text = null;
    }

    /// <summary>
    /// A key and its display name (dimension, metric, search type, device).
    /// </summary>
    public class Item
    {
        public Item(string key, string value) { Key = key; Value = value; }
        public string Key { get; set; }
        public string Value { get; set; }
    }

}

namespace PririTia.aeConnector
{

    public class ObservableItemCollection<T> : System.Collections.ObjectModel.ObservableCollection<T> where T : System.ComponentModel.INotifyPropertyChanged
    {
        public ObservableItemCollection() : base() { base.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnItemsChanged); }
        public ObservableItemCollection(IEnumerable<T> items) : base(items)
        {
            base.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnItemsChanged);
            foreach (T i in items) { System.ComponentModel.INotifyPropertyChanged item = (System.ComponentModel.INotifyPropertyChanged)i; item.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnItemPropertyChanged); }
        }
        void OnItemsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e != null)
            {
                if (e.OldItems != null) { foreach (System.ComponentModel.INotifyPropertyChanged npc in e.OldItems) npc.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnItemPropertyChanged); }
                if (e.NewItems != null) { foreach (System.ComponentModel.INotifyPropertyChanged nnpc in e.NewItems) nnpc.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnItemPropertyChanged); }
            }
        }
        protected override void ClearItems() { foreach (T i in this) i.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnItemPropertyChanged); base.ClearItems(); }
        void OnItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            System.Collections.Specialized.NotifyCollectionChangedEventArgs a = new(System.Collections.Specialized.NotifyCollectionChangedAction.Reset);
            OnCollectionChanged(a);
        }
    }
}

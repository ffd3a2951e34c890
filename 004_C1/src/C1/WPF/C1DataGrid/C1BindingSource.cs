/*
 * Resolves a DataSource (a list, an IListSource, a Type or a single object) and an optional
 * DataMember into one IList, then exposes that list through IBindingListView and ITypedList.
 * Changing DataSource or DataMember calls OnDataSourceChanged, which waits while BeginInit/EndInit
 * is open and otherwise runs UpdateDataSourceInternal. That method turns the source into a list
 * and hands it to SetList. SetList swaps the ListChanged subscription, caches the item constructor
 * and reapplies the stored filter and sort. Mutating members work on ListInternal and raise
 * ListChanged themselves only when the list is not an IBindingList. Sort text is parsed by
 * handleSorts and parseExpression into ListSortDescriptions.
 */
namespace C1.WPF.C1DataGrid {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Data;
    using System.Reflection;

    /// <summary>
    /// The current list lives in source. The capabilities reported here come from that list's
    /// IBindingList/IBindingListView implementation when it has one. An IBindingList source reports
    /// its own changes through OnListSourceChanged, so members here add events only for plain
    /// lists.
    /// </summary>
    [ToolboxItem(false)]
    [ComplexBindingProperties("DataSource", "DataMember")]
    public class C1BindingSource : Component, IBindingListView, ITypedList, ISupportInitializeNotification {

        /// <summary>
        /// With a null source and empty member, resolution yields a BindingList&lt;object&gt;,
        /// because GetActualItemTypeOrDefault(null, "") returns typeof(object).
        /// </summary>
        public C1BindingSource() : this(null, "") {
        }

        /// <summary>
        /// True only while the constructor resolves the source, so SetList raises no
        /// PropertyDescriptorChanged or Reset event during construction.
        /// </summary>
        bool isSuspended;
        public C1BindingSource(object dataSource, string dataMember) {
            this.dataSource = dataSource;
            this.dataMember = dataMember;
            #region IsSuspended
            isSuspended = true;
            // The finally block clears the flag even when resolving the source throws, so later
            // SetList calls still raise events.
            try {
                OnDataSourceChanged();
            } finally {
                isSuspended = false;
            }
            #endregion IsSuspended
        }

        #region Properties
        [Browsable(false)]
        public virtual bool AllowEdit {
            get {
                // Uses IBindingList.AllowEdit when available; a plain IList is editable unless it
                // is read-only.
                return bindingListInternal != null ? bindingListInternal.AllowEdit : !ListInternal.IsReadOnly;
            }
        }
        [LocalizedDescription("C1BindingSource.AllowNew", "Indicates whether the AddNew method can be used to add items to the list.")]
        [Browsable(false)]
        public virtual bool AllowNew {
            get {
                // The checks run in a fixed order. A cleared flag, or a read-only or fixed-size
                // list, refuses. An AddingNew subscriber allows it because it may supply the
                // object. When canCreateItemCtor is set, a missing constructor or one declared on
                // object refuses; for example, the default BindingList<object> has item type
                // object, so AllowNew is false.
                if (!allowNewInternalFlag || !AllowAddItem) {
                    return false;
                } else if (addingNew != null) {
                    return true;
                } else if (canCreateItemCtor) {
                    if (itemCtor == null || itemCtor.DeclaringType == typeof(object)) {
                        return false;
                    }
                }
                // Otherwise the underlying IBindingList's answer wins, and as a last resort a
                // parameterless item constructor is enough.
                if (bindingListInternal != null && bindingListInternal.AllowNew) {
                    return true;
                }
                return itemCtor != null;
            }
        }
        [Browsable(false)]
        public virtual bool AllowRemove {
            get {
                // Returns the underlying IBindingList's AllowRemove value when there is one.
                // Otherwise it requires the list to be neither read-only nor fixed-size.
                return bindingListInternal != null ? bindingListInternal.AllowRemove : !ListInternal.IsReadOnly && !ListInternal.IsFixedSize;
            }
        }
        [Browsable(false)]
        public virtual int Count {
            get {
                return ListInternal.Count;
            }
        }
        string dataMember = "";
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.Repaint)]
        [LocalizedDescription("C1BindingSource.DataMember", "The specific list in the data source to which the connector currently binds to.")]
        public string DataMember {
            get {
                return dataMember;
            }
            set {
                // Null becomes "" and the value is trimmed before comparing, so setting " Orders "
                // when the member is "Orders" changes nothing and raises no event.
                string normalizedDataMember = (value == null) ? "" : value.Trim();
                if (dataMember != normalizedDataMember) {
                    dataMember = normalizedDataMember;
                    // The list is rebuilt before DataMemberChanged is raised, so handlers see the
                    // new list unless initialization is still open and the rebuild is deferred.
                    OnDataSourceChanged();
                    OnDataMemberChanged(EventArgs.Empty);
                }
            }
        }
        object dataSource;
        [AttributeProvider(typeof(IListSource))]
        [DefaultValue(null)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [LocalizedDescription("C1BindingSource.DataSource", "The data source that the connector binds to.")]
        public object DataSource {
            get {
                return dataSource;
            }
            set {
                // This is a reference comparison on object, so assigning the same instance again
                // does nothing.
                if (dataSource != value) {
                    dataSource = value;
                    // Outside initialization, a DataMember that the new source does not expose
                    // (case-insensitive lookup) is reset to "". A null source yields an empty
                    // property collection, so the member is always cleared for it. During
                    // initialization the member is kept as is.
                    if (IsInitialized) {
                        object ds = GetActualDataSourceOrDefault(dataSource, null);
                        if (GetItemProperties(ds, null, -1).Find(dataMember, true) == null) {
                            dataMember = "";
                        }
                    }
                    // The parameterless overload rebuilds the list; the EventArgs overload only
                    // raises DataSourceChanged.
                    OnDataSourceChanged();
                    OnDataSourceChanged(EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Reachable only through IBindingListView.Filter. The text is handed unchanged to the
        /// underlying list and has no effect when that list cannot filter.
        /// </summary>
        string filter = null;
        [Browsable(false)]
        private string Filter {
            get {
                return filter;
            }
            set {
                // String inequality compares contents, so assigning equal text does not reapply
                // the filter.
                if (this.filter != value) {
                    this.filter = value;
                    ApplyFilter();
                }
            }
        }
        [LocalizedDescription("C1BindingSource.Filter", "The expression used to filter which rows are viewed.")]
        string IBindingListView.Filter {
            get {
                return Filter;
            }
            set {
                Filter = value;
            }
        }
        [Browsable(false)]
        public virtual bool IsFixedSize {
            get {
                return ListInternal.IsFixedSize;
            }
        }
        [Browsable(false)]
        public virtual bool IsReadOnly {
            get {
                return ListInternal.IsReadOnly;
            }
        }
        [Browsable(false)]
        bool IBindingList.IsSorted {
            get {
                return bindingListInternal != null && bindingListInternal.IsSorted;
            }
        }
        [Browsable(false)]
        public virtual bool IsSynchronized {
            get {
                return ListInternal.IsSynchronized;
            }
        }
        [Browsable(false)]
        public virtual object this[int index] {
            get {
                return ListInternal[index];
            }
            set {
                ListInternal[index] = value;
                // An IBindingList source raises its own ItemChanged, which is forwarded, so
                // raising it here as well would duplicate the event.
                if (!SourceRaiseNotifications) {
                    OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, index));
                }
            }
        }
        [Browsable(false)]
        public IList List {
            get {
                return ListInternal; 
            }
        }
        /// <summary>
        /// Gates every ListChanged raised by this instance, including events forwarded from the
        /// underlying list.
        /// </summary>
        bool raiseListChangedEvents = true;
        [DefaultValue(true)]
        internal bool RaiseListChangedEvents {
            get {
                return raiseListChangedEvents;
            }
            set {
                raiseListChangedEvents = value; 
            }
        }
        /// <summary>
        /// Holds sort text such as "Name DESC, [Order Date]". It is parsed against the current item
        /// properties each time ApplySort runs.
        /// </summary>
        string sort = null;
        [LocalizedDescription("C1BindingSource.Sort", "Column names used for sorting, and the sort order for viewing the rows in the data source.")]
        [Browsable(false)]
        private string Sort {
            get {
                return sort;
            }
            set {
                if (this.sort != value) {
                    this.sort = value;
                    ApplySort();
                }
            }
        }
        [Browsable(false)]
        ListSortDescriptionCollection IBindingListView.SortDescriptions {
            get {
                // Reports the underlying view's descriptions, not a parse of the stored sort text.
                return bindingListViewInternal != null ? bindingListViewInternal.SortDescriptions : null;
            }
        }
        [Browsable(false)]
        ListSortDirection IBindingList.SortDirection {
            get {
                return bindingListInternal != null ? bindingListInternal.SortDirection : ListSortDirection.Ascending;
            }
        }
        [Browsable(false)]
        PropertyDescriptor IBindingList.SortProperty {
            get {
                return bindingListInternal != null ? bindingListInternal.SortProperty : null;
            }
        }
        [Browsable(false)]
        private bool SupportsAdvancedSorting { 
            get {
                return bindingListViewInternal != null && bindingListViewInternal.SupportsAdvancedSorting; 
            }
        }
        bool IBindingListView.SupportsAdvancedSorting {
            get {
                return SupportsAdvancedSorting;
            }
        }
        [Browsable(false)]
        public virtual bool SupportsChangeNotification {
            get {
                // Should raise ListChanged events.
                return true;
            }
        }
        [Browsable(false)]
        private bool SupportsFiltering { 
            get { 
                return bindingListViewInternal != null && bindingListViewInternal.SupportsFiltering; 
            } 
        }
        bool IBindingListView.SupportsFiltering {
            get {
                return SupportsFiltering;
            }
        }
        [Browsable(false)]
        public virtual bool SupportsSearching {
            get {
                return bindingListInternal != null && bindingListInternal.SupportsSearching;
            }
        }
        [Browsable(false)]
        private bool SupportsSorting { 
            get {
                return bindingListInternal != null && bindingListInternal.SupportsSorting; 
            }
        }
        bool IBindingList.SupportsSorting {
            get {
                return SupportsSorting;
            }
        }
        [Browsable(false)]
        public virtual object SyncRoot {
            get {
                return ListInternal.SyncRoot;
            }
        }
        #endregion
        #region Internal Properties
        /// <summary>
        /// The setter stores null as an empty array, so the getter never returns null.
        /// </summary>
        string[] dataKeyNames = new string[0];
        protected internal virtual string[] DataKeyNamesInternal {
            get {
                return dataKeyNames;
            }
            set {
                dataKeyNames = value == null ? new string[0] : value;
            }
        }
        /// <summary>
        /// This is source cast to IBindingList, or null. Whether it is null decides who raises
        /// ListChanged (SourceRaiseNotifications) and which capabilities are forwarded.
        /// </summary>
        IBindingList bindingListInternal;
        IBindingListView bindingListViewInternal;
        /// <summary>
        /// The parameterless constructor of the item type, found in SetList. AddNew invokes it when
        /// the source is not an IBindingList.
        /// </summary>
        ConstructorInfo itemCtor;
        /// <summary>
        /// An item created by AddNew or Insert whose IEditableObject.EndEdit is still due;
        /// FinishAddNew consumes it.
        /// </summary>
        object lastAddedObject;
        /// <summary>
        /// A list that SetList received before it finished initializing; OnListSourceInitialized
        /// installs it later.
        /// </summary>
        IList pendingNewSource;
        private bool SourceRaiseNotifications {
            get {
                return bindingListInternal != null;
            }
        }
        /// <summary>
        /// True when DataSource is null. Insert then replaces the empty placeholder list with one
        /// typed by the first value; for example, inserting "a" into the default
        /// BindingList&lt;object&gt; swaps it for a BindingList&lt;string&gt;.
        /// </summary>
        private bool AutoAdjustItemType {
            get {
                return ActualDataSource == null;
            }
        }
        private bool AllowAddItem {
            get {
                return !IsReadOnly && !IsFixedSize;
            }
        }
        private object ActualDataSource {
            get {
                return DataSource;
            }
        }
        private string DataMemberOfActualDataSource {
            get {
                return DataMember;
            }
        }
        #endregion
        #region Events
        event AddingNewEventHandler addingNew;
        public event AddingNewEventHandler AddingNew {
            add {
                addingNew += value;
            }
            remove {
                addingNew -= value;
            }
        }
        event EventHandler dataMemberChanged;
        public event EventHandler DataMemberChanged {
            add {
                dataMemberChanged += value;
            }
            remove {
                dataMemberChanged -= value;
            }
        }
        event EventHandler dataSourceChanged;
        public event EventHandler DataSourceChanged {
            add {
                dataSourceChanged += value;
            }
            remove {
                dataSourceChanged -= value;
            }
        }
        event ListChangedEventHandler listChanged;
        public event ListChangedEventHandler ListChanged {
            add {
                listChanged += value;
            }
            remove {
                listChanged -= value;
            }
        }
        #endregion
        #region Event Raising Methods
        protected virtual void OnAddingNew(AddingNewEventArgs e) {
            if (addingNew != null) {
                addingNew(this, e);
            }
        }
        protected virtual void OnDataMemberChanged(EventArgs e) {
            if (dataMemberChanged != null) {
                dataMemberChanged(this, e);
            }
        }
        protected virtual void OnDataSourceChanged(EventArgs e) {
            if (dataSourceChanged != null) {
                dataSourceChanged(this, e);
            }
        }
        protected virtual void OnListChanged(ListChangedEventArgs e) {
            // Raises nothing when RaiseListChangedEvents is false, even if subscribers exist.
            if (RaiseListChangedEvents && listChanged != null) {
                listChanged(this, e);
            }
        }
        #endregion
        /// <summary>
        /// During BeginInit/EndInit it only records the change; EndInit later performs a single
        /// rebuild.
        /// </summary>
        void OnDataSourceChanged() {
            if (!IsInitialized) {
                // defer the real data source evaluation until EndInit.
                isDataSourceChanged = true;
                return;
            }
            UpdateDataSourceInternal();
        }
        bool allowNewInternalFlag = true;
        bool canCreateItemCtor = true;
        bool isDataSourceChanged = false;
        // ITypedList.GetItemProperties.
        public virtual PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors) {
            // Offset 0 means an ITypedList list receives the accessor array whole; other lists are
            // walked starting at the first accessor.
            return GetItemProperties(ListInternal, listAccessors, 0);
        }
        // ITypedList.GetListName.
        public virtual string GetListName(PropertyDescriptor[] listAccessors) {
            // A Type data source is instantiated here, so ds is null only for a null source or a
            // member value that resolves to null.
            object ds = GetActualDataSourceOrDefault(ActualDataSource, DataMemberOfActualDataSource);
            if (ds == null) {
                // DataSource is either null or type
                return "";
            }
            ITypedList dsTypedList = ds as ITypedList;
            if (dsTypedList != null) {
                return dsTypedList.GetListName(listAccessors);
            }
            // With accessors, the name comes from the first accessor's property type. For example,
            // a List<Order> property type resolves through its typed Item indexer to "Order".
            if (listAccessors != null && listAccessors.Length > 0) {
                ds = listAccessors[0].PropertyType;
            }
            return GetActualItemTypeOrDefault(ds, null).Name;
        }
        void UpdateDataSourceInternal() {
            // A source that is not yet initialized is revisited from its Initialized event; the
            // current list stays in place until then.
            ISupportInitializeNotification dataSourceInit = ActualDataSource as ISupportInitializeNotification;
            if (dataSourceInit != null && !dataSourceInit.IsInitialized) {
                dataSourceInit.Initialized += new EventHandler(this.OnDataSourceInitialized);
                return;
            }
            // This stays true unless the resolved source is an IBindingList. Its final value
            // becomes canCreateItemCtor, which AllowNew consults.
            bool isReadOnly = true;
            object realDataSource = GetActualDataSourceOrDefault(ActualDataSource, DataMemberOfActualDataSource);
            Type itemType = null;
            IList newList;
            if (realDataSource == null) {
                // The item type is taken from DataSource and DataMember, so an unresolvable member
                // still yields an empty list of a usable type.
                itemType = GetActualItemTypeOrDefault(ActualDataSource, DataMemberOfActualDataSource);
                newList = CreateIBindingListForType(itemType);
            } else if (realDataSource is IEnumerable) {
                isReadOnly = !(realDataSource is IBindingList);
                if (isReadOnly) {
                    itemType = GetActualItemTypeOrDefault(realDataSource, null);
                }
                // IList sources are used directly. Other enumerables are copied element by element
                // into a new BindingList, so later changes to the original enumerable are not
                // seen.
                if (realDataSource is IList) {
                    newList = (IList) realDataSource;
                } else {
                    newList = CreateIBindingListForType(itemType);
                    IEnumerable newListSource = (IEnumerable) realDataSource;
					foreach (object o in newListSource) {
						newList.Add(o);
					}
                }
            } else {
                // Top-level DataSource is not IList.
                itemType = realDataSource.GetType();
                newList = CreateIBindingListForType(itemType);
            }
            canCreateItemCtor = isReadOnly;
            SetList(newList);
        }
        void OnDataSourceInitialized(object sender, EventArgs e) {
            ISupportInitializeNotification dataSourceInit = sender as ISupportInitializeNotification;
            if (dataSourceInit != null) {
                // A new delegate with the same target and method compares equal, so this removes
                // the handler that was added earlier.
                dataSourceInit.Initialized -= new EventHandler(this.OnDataSourceInitialized);
            }
            // Resolution runs again from the start now that the data source reports it is
            // initialized.
            OnDataSourceChanged();
        }
        void OnListSourceInitialized(object sender, EventArgs e) {
            ISupportInitializeNotification initOld = sender as ISupportInitializeNotification;
            if (initOld != null) {
                initOld.Initialized -= new EventHandler(this.OnListSourceInitialized);
            }
            // Installs whatever list is pending at that moment, which is the last one passed to
            // SetList. The field is cleared so a second notification does nothing.
            if (pendingNewSource != null) {
                IList newList = pendingNewSource;
                pendingNewSource = null;
                SetList(newList);
            }
        }
        /// <summary>
        /// Changes the underlying IList.
        /// </summary>
        /// <param>
        ///		<description>The new IList. A null list is ignored.</description>
        /// </param>
        void SetList(IList newList) {
            if (newList == null) {
                return;
            }
            ISupportInitializeNotification newListInit = newList as ISupportInitializeNotification;
            // The new list is kept pending and the current list stays active until the new one
            // raises Initialized.
            if (newListInit != null && !newListInit.IsInitialized) {
                this.pendingNewSource = newList;
                newListInit.Initialized += new EventHandler(this.OnListSourceInitialized);
                return;
            }
            // always unregister handlers for previous list before swapping it.
            UnregisterListChangedHandler();
            // actually change the list.
            source = newList;
            // Either cast may be null; a BindingList<T> gives both casts a value only if it also
            // implements IBindingListView.
            bindingListInternal = source as IBindingList;
            bindingListViewInternal = source as IBindingListView;
            // Calculated extrinsic state needed by IList implementation.
            Type itemType = GetActualItemTypeOrDefault(newList, null);
            itemCtor = GetDefaultConstructorOrNull(itemType);
            // Stored filter and sort are reapplied to each new list, and both are skipped during
            // initialization. A stored sort naming a property the new items lack makes handleSorts
            // throw from here.
            ApplyFilter();
            ApplySort();
            // Subscribing after the swap ensures only the current IBindingList forwards events.
            RegisterListChangedHandler();
            // PropertyDescriptorChanged is raised before Reset, so binders get the schema change
            // before the rows reload.
            if (!isSuspended) {
                // Raise Reset and PropertyDescriptorChanged events
                OnListChanged(new ListChangedEventArgs(ListChangedType.PropertyDescriptorChanged, (PropertyDescriptor) null));
                OnListChanged(new ListChangedEventArgs(ListChangedType.Reset,
                                                       -1 /*indicates that all items are new*/));
            }
        }
        /// <summary>
        /// Stays null until a SetList call completes; every member that reads ListInternal relies
        /// on it being set.
        /// </summary>
        IList source;
        void RegisterListChangedHandler() {
            if (bindingListInternal != null) {
                // Only IBindingList sources can report changes, so plain lists get no
                // subscription.
                bindingListInternal.ListChanged += new ListChangedEventHandler(OnListSourceChanged);
            }
        }
        /// <summary>
        /// Removes the ListChanged handler from the old list.
        /// </summary>
        void UnregisterListChangedHandler() {
            if (bindingListInternal != null) {
                bindingListInternal.ListChanged -= new ListChangedEventHandler(OnListSourceChanged);
            }
        }
        // Re-raises ListChanged events of the underlying list on this instance.
        void OnListSourceChanged(object o, ListChangedEventArgs args) {
            // Forwarding through OnListChanged makes this instance the sender and applies the
            // RaiseListChangedEvents gate.
            OnListChanged(args);
        }
        internal static object GetActualDataSourceOrDefault(object dataSource, string dataMember) {
            object retValue = dataSource;
            // Types are instantiated first so the member lookup in
            // FetchListFromDataSourceOrDefault runs against a real list.
            if (retValue is Type) {
                retValue = CreateInstance((Type) retValue);
            }
            return FetchListFromDataSourceOrDefault(retValue, dataMember);
        }
        static IList CreateInstance(Type type) {
            // An IListSource type is created and unwrapped; for example, typeof(DataTable) yields
            // its DataView through GetList.
            if (typeof(IListSource).IsAssignableFrom(type)) {
                IListSource listSource = (IListSource) Activator.CreateInstance(type);
                return listSource.GetList();
            } else if (typeof(ITypedList).IsAssignableFrom(type) && typeof(IList).IsAssignableFrom(type)) {
                // A type that is both ITypedList and IList is created and used as is.
                return (IList) Activator.CreateInstance(type);
            } else {
                // BindingList<type>
                Type actualItemType = GetActualItemTypeOrDefault(type, null);
                return CreateIBindingListForType(actualItemType);
            }
        }
        internal static object FetchListFromDataSourceOrDefault(object dataSource, string dataMember) {
            // Types return null here; callers that accept Types convert them first.
            if (dataSource == null || dataSource is Type) {
                return null;
            }
            // An IListSource is unwrapped before the member is looked up.
            object value = (dataSource is IListSource) ? ((IListSource) dataSource).GetList() : dataSource;
            if (string.IsNullOrEmpty(dataMember)) {
                return value;
            }
            PropertyDescriptorCollection props = GetItemProperties(value);
            PropertyDescriptor property = props.Find(dataMember, true);
            // An unknown member falls back to the whole source rather than null.
            if (property == null) {
                return value;
            }
            // For collections the member is read from the first item, so a list of customers with
            // member "Orders" yields the first customer's Orders. An empty collection yields null.
            var try_set_collectionType = value as IEnumerable;
            if (try_set_collectionType != null) {
                value = GetFirstItemOfEnumerableOrNull(try_set_collectionType);
            }

            if (value != null) {
                object retValue = property.GetValue(value);
                // A member value that is itself an IListSource is unwrapped to its list.
                IListSource listSource = retValue as IListSource;
                if (listSource != null) {
                    return listSource.GetList();
                } else {
                    return retValue;
                }
            } else {
                return null;
            }
        }
        internal static PropertyDescriptorCollection GetItemProperties(object dataSource) {
            if (dataSource == null) {
                // Both null cases return an empty, read-only collection.
                return new PropertyDescriptorCollection(null, true);
            }
            // Go ITypedList route if possible.
            IListSource listSource = dataSource as IListSource;
            object realSource = (listSource != null) ? listSource.GetList() : dataSource;
            if (realSource == null) {
                return new PropertyDescriptorCollection(null, true);
            }
            if (realSource is ITypedList) {
                return ((ITypedList)realSource).GetItemProperties(null);
            } else if (realSource is Type || realSource is IEnumerable) {
                Type itemType = GetActualItemTypeOrDefault(realSource, null);
                return TypeDescriptor.GetProperties(itemType);
            } else {
                // A single object is described by its own properties.
                return TypeDescriptor.GetProperties(realSource);
            }
        }
        static object GetFirstItemOfEnumerableOrNull(IEnumerable enumerable) {
            if (enumerable == null) {
                return null;
            }
            IEnumerator enumerator = enumerable.GetEnumerator();
            // Returns null both for an empty sequence and for a null first element; callers cannot
            // tell these apart.
            return enumerator.MoveNext() ? enumerator.Current : null;
        }
        static IBindingList CreateIBindingListForType(Type type) {
            // Builds BindingList<type> at runtime; the result's item type drives AllowNew and the
            // GetItemProperties results.
            Type bindingListTypeType = typeof (BindingList<>).MakeGenericType(new Type[] {type});
            return (IBindingList) Activator.CreateInstance(bindingListTypeType);
        }
        /// <summary>
        /// The checks run in this order: null source, IListSource unwrapping, member resolution,
        /// then array element type, first element's runtime type, typed Item indexer, and finally
        /// object.
        /// </summary>
        internal static Type GetActualItemTypeOrDefault(object value, string dataMember) {
            if (value == null){
                return typeof(object);
            }
            IListSource listSource = value as IListSource;
            if (listSource != null) {
                value = listSource.GetList();
            }
            object result = value;
            if (!string.IsNullOrEmpty(dataMember)) {
                PropertyDescriptorCollection dataProperties = GetItemProperties(value);
                PropertyDescriptor infoOfDataProperty = dataProperties.Find(dataMember, true);
                if (infoOfDataProperty == null) {
                    return typeof(object);
                }
                // A null member value falls back to the member's declared type.
                result = infoOfDataProperty.GetValue(value) ?? infoOfDataProperty.PropertyType;
            }
            // A Type argument leaves result null, so the first-element probe is skipped for it.
            Type type = result as Type;
            if (type != null) {
                result = null;
            } else {
                type = result.GetType();
            }
            // Arrays give their element type even when empty; for example, Customer[] gives
            // Customer.
            if (typeof(Array).IsAssignableFrom(type)) {
                return type.GetElementType();
            }
            IEnumerable enumerable = result as IEnumerable;
            if (enumerable != null) {
                // The runtime type of the first element wins, so a List<Animal> whose first item
                // is a Dog reports Dog.
                object enumerableFirstValue = GetFirstItemOfEnumerableOrNull(enumerable);
                if (enumerableFirstValue != null) {
                    return enumerableFirstValue.GetType();
                }
            }
            // Empty lists fall back to a public indexer named Item with a non-object type;
            // List<Customer> yields Customer, while ArrayList's object indexer is skipped and
            // gives object.
            if (typeof(IList).IsAssignableFrom(type)) {
                PropertyInfo[] pps = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
                if (pps != null) {
                    foreach (PropertyInfo p in pps) {
                        if (p.Name == "Item" && p.PropertyType != typeof(object) && p.GetIndexParameters().Length > 0) {
                            return p.PropertyType;
                        }
                    }
                }
            }
            return typeof(object);
        }
        private static ConstructorInfo GetDefaultConstructorOrNull(Type type) {
            // Only a public parameterless constructor is found; otherwise the result is null.
            return (type == null ? null : type.GetConstructor(Type.EmptyTypes));
        }

        #region Complex Data Binding

        /// <summary>
        /// Walks listAccessors from offset, descending one property per level. The DataSource
        /// setter passes offset -1 with null accessors, which simply returns the properties of the
        /// source.
        /// </summary>
        static PropertyDescriptorCollection GetItemProperties(object dataSource, PropertyDescriptor[] listAccessors, int offset) {
            if (dataSource == null) {
                return new PropertyDescriptorCollection(null);
            }
            if (dataSource is ITypedList) {
                PropertyDescriptor[] relativeListAccessors;
                // Offset 0, or an empty accessor array, passes the accessors to the ITypedList
                // unchanged.
                if (listAccessors == null || listAccessors.Length == 0 || offset == 0) {
                    relativeListAccessors = listAccessors;
                } else if (offset >= listAccessors.Length) {
                    relativeListAccessors = null;
                } else { // offset < listAccessors.Length.
                    // For example, three accessors at offset 1 copy the last two, so the typed
                    // list resolves relative to itself.
                    relativeListAccessors = new PropertyDescriptor[listAccessors.Length - offset];
                    Array.Copy(listAccessors, offset, relativeListAccessors, 0, relativeListAccessors.Length);
                }
                return ((ITypedList)dataSource).GetItemProperties(relativeListAccessors);
            }
            PropertyDescriptorCollection props = GetItemProperties(dataSource);
            // When no accessor remains to follow, the current level's properties are the answer.
            if (listAccessors == null || listAccessors.Length == 0 || offset >= listAccessors.Length) {
                return props;
            }
            PropertyDescriptor foundAccessor = props.Find(listAccessors[offset].Name, true);
            if (foundAccessor == null) {
                // An accessor name missing at this level yields an empty collection.
                return new PropertyDescriptorCollection(null);
            }
            IEnumerable list = dataSource as IEnumerable;
            if (list != null) {
                // For collections the accessor is read from the first item and resolution
                // continues one level deeper.
                object item = GetFirstItemOfEnumerableOrNull(list); 
                if (item != null) {
                    object newDataSource = foundAccessor.GetValue(item);
                    return GetItemProperties(newDataSource, listAccessors, offset + 1);
                }
            } 
            // Non-enumerable sources, and enumerables whose first item is null, read the accessor
            // from the source itself.
            return GetItemProperties(foundAccessor.GetValue(dataSource), listAccessors, offset + 1);
        }

        #endregion Complex Data Binding

        #region Handle Sort & Filter

        void ApplyFilter() {
            if (!IsInitialized) {
                return;
            }
            IBindingListView listSourceBindingListView = bindingListViewInternal;
            // The filter is applied only when the underlying view supports filtering; otherwise it
            // is stored but has no effect.
            if (listSourceBindingListView != null && listSourceBindingListView.SupportsFiltering) {
                listSourceBindingListView.Filter = Filter;
            }
        }
        void ApplySort() {
            if (!IsInitialized) {
                return;
            }
            // This runs before the capability checks, so an unknown property in the sort text
            // throws even when the list cannot sort.
            ListSortDescriptionCollection finalSort = handleSorts(Sort);
            IBindingListView listSourceBindingListView = bindingListViewInternal;
            // Advanced sorting receives every description, and an empty sort removes any existing
            // sort.
            if (listSourceBindingListView != null && listSourceBindingListView.SupportsAdvancedSorting) {
                if (finalSort.Count > 0) {
                    listSourceBindingListView.ApplySort(finalSort);
                } else {
                    listSourceBindingListView.RemoveSort();
                }
            } else {
                IBindingList listSourceBindingList = bindingListInternal;
                if (listSourceBindingList != null && listSourceBindingList.SupportsSorting) {
                    if (finalSort.Count > 0) {
                        // Simple sorting can take one column only, so "Name, Age DESC" sorts by
                        // Name ascending and drops Age.
                        ListSortDescription firstSort = finalSort[0];
                        listSourceBindingList.ApplySort(firstSort.PropertyDescriptor, firstSort.SortDirection);
                    } else {
                        listSourceBindingList.RemoveSort();
                    }
                }
            }
        }
        /// <summary>
        /// Parses comma- or semicolon-separated items, each an identifier or a [bracketed] name,
        /// optionally followed by ASC or DESC. For example, "Name DESC, [Order Date]" yields Name
        /// descending and Order Date ascending.
        /// </summary>
        ListSortDescriptionCollection handleSorts(string sorts) {
            Collection<ListSortDescription> finalSort = new Collection<ListSortDescription>();
            if (!string.IsNullOrEmpty(sorts) && !sorts.Trim().Equals("")) {
                // Names are matched case-insensitively against the current list's item properties.
                PropertyDescriptorCollection itemProperties = GetItemProperties(ListInternal);
                int i = 0;
                i = handleDelimiters(sorts, i);
                while (i < sorts.Length) {
                    bool isDesc = false;
                    // Parse sort expression beginnig with '[', or identifier characters.
                    string expression = parseExpression(sorts, ref i, out isDesc);
                    if (i < sorts.Length) {
                        if (sorts[i] == ',' || sorts[i] == ';') {
                            // Skip a sort delimiter.
                            i++;
                            i = handleDelimiters(sorts, i);
                        }
                    }
                    PropertyDescriptor propertyDescriptor = itemProperties.Find(expression, true);
                    if (propertyDescriptor == null) {
                        // A name with no matching property throws ArgumentNullException with the
                        // parameter name Sort.
                        throw new ArgumentNullException("Sort");
                    }
                    ListSortDescription sort = new ListSortDescription(propertyDescriptor, isDesc ? ListSortDirection.Descending : ListSortDirection.Ascending);
                    finalSort.Add(sort);
                }
            }
            if (finalSort.Count > 0) {
                // The collection is copied into an array because that is what the
                // ListSortDescriptionCollection constructor takes.
                ListSortDescription[] sortDescription = new ListSortDescription[finalSort.Count];
                finalSort.CopyTo(sortDescription, 0);
                return new ListSortDescriptionCollection(sortDescription);
            }
            return new ListSortDescriptionCollection();
        }
        static string GetSortString(ListSortDescriptionCollection sorts) {
            // Null or empty input returns null, which the Sort field reads as no sort.
            if (sorts == null || sorts.Count == 0) {
                return null;
            }
            string result = "";
            // Produces text such as "Name, Age DESC", matching the form handleSorts parses for
            // plain identifier names.
            foreach (ListSortDescription sort in sorts) {
                if (0 < result.Length) {
                    result += ", ";
                }
                result += GetSortString(sort.PropertyDescriptor, sort.SortDirection);
            }
            return result;
        }
        private static string GetSortString(PropertyDescriptor descriptor, ListSortDirection direction) {
            string result = descriptor.Name;
            if (direction == ListSortDirection.Descending) {
                result += " DESC";
            }
            return result;
        }
        static int handleDelimiters(string s, int i) {
            // An index outside the string is returned unchanged; otherwise only whitespace is
            // skipped.
            if (i < 0 || i >= s.Length) {
                return i;
            }
            int result = i;
            while (result < s.Length && isWhitespace(s[result])) {
                result++;
            }
            return result;
        }
        static bool isWhitespace(char c) {
            return Char.IsWhiteSpace(c);
        }
        /// <summary>
        /// Unbracketed text runs up to the first character that is neither whitespace nor an
        /// identifier character. For example, "Name DESC," stops at the comma, and the last word
        /// "DESC" becomes the direction.
        /// </summary>
        static string parseExpression(string s, ref int i, out bool isDesc) {
            isDesc = false;
            string result = "";

            int expressionBeginning = i;
            bool startBracket = (s[i] == '['); // specifies is parsing "[".."]" expression
            if (startBracket) {
                i++;
            }
            // Tracks where the last word starts, so the word after the name can be split off as
            // the direction.
            int eotIndex = -1; // index of character following the expression token.
            bool lastIsBlank = true;
            bool isClosed = false;
            while (!isClosed && i < s.Length) {
                char c = s[i];
                if (startBracket) {
                    // A backslash before ']' is dropped and the ']' is then kept as a literal, so
                    // "[a\]b]" yields "a]b".
                    if (c == '\\' && i < s.Length - 1 && s[i + 1] == ']') {
                        i++;
                        continue;
                    } else if (c == ']' && i > expressionBeginning && s[i - 1] != '\\') {
                        isClosed = true;
                        i++;
                        continue;
                    }
                } else {
                    bool isBlank = isWhitespace(c);
                    bool isToken = charIsToken(c);
                    // A character such as ',' or ';' ends the expression and is left for
                    // handleSorts to skip.
                    if (isBlank == false && isToken == false) {
                        break;
                    }
                    if (isToken) {
                        if (lastIsBlank) {
                            eotIndex = i;
                        }
                    }
                    lastIsBlank = isBlank;
                }
                result += c;
                i++;
            }

            string str_isDesc = "";
            if (startBracket) {
                // After a closed bracket, the next word is read as the direction; for an unclosed
                // bracket the rest of the string becomes the name and no direction is read.
                if (isClosed) {
                    i = handleDelimiters(s, i);
                    while (i < s.Length && charIsToken(s[i])) {
                        str_isDesc += s[i];
                        i++;
                    }
                }
            } else if (expressionBeginning != eotIndex) {
                str_isDesc = s.Substring(eotIndex, i - eotIndex).Trim();
            }
            // ASC and DESC are matched case-insensitively; any other last word is left as part of
            // the name, so unbracketed "Order Date" stays whole.
            isDesc = (String.Compare(str_isDesc, "DESC", true) == 0);
            bool isAsc = (!isDesc && (String.Compare(str_isDesc, "ASC", true)) == 0);

            // Adjust the result.
            result = result.Trim();
            if (isDesc || isAsc) {
                if (!startBracket) {
                    // Only unbracketed text contains the direction word, so only it needs the word
                    // stripped from its end.
                    result = result.Substring(0, result.Length - str_isDesc.Length).Trim();
                }
            }
            return result;
        }
        static bool charIsToken(char c) {
            // Identifier characters are letters, digits and underscore.
            return Char.IsLetterOrDigit(c) || c == '_';
        }

        #endregion Handle Sorts

        #region ISupportInitializeNotification

        void ISupportInitialize.BeginInit() {
            // While this flag is set, source changes are only recorded, filter and sort are not
            // applied, and the DataSource setter skips its member check.
            isInitializing = true;
        }
        void ISupportInitialize.EndInit() {
            // EndInit without a matching BeginInit does nothing, not even raising Initialized.
            if (isInitializing) {
                isInitializing = false;
                // All source and member changes made during initialization collapse into one
                // rebuild here.
                if (isDataSourceChanged) {
                    isDataSourceChanged = false;
                    OnDataSourceChanged();
                }
                // Initialized is raised after the rebuild, so listeners see the final list.
                if (initInvoked != null) {
                    initInvoked(this, EventArgs.Empty);
                }
            }
        }
        event EventHandler initInvoked;
        event EventHandler ISupportInitializeNotification.Initialized {
            add {
                initInvoked += value;
            }
            remove {
                initInvoked -= value;
            }
        }
        bool isInitializing;
        private bool IsInitialized {
            get {
                return !isInitializing;
            }
        }
        bool ISupportInitializeNotification.IsInitialized{
            get {
                return IsInitialized;
            }
        }
        #endregion

        #region ICollection and IList 

        private IList ListInternal {
            get {
                return source;
            }
        }
        /// <summary>
        /// Lock free this time.
        /// </summary>
        public virtual int Add(object value) {
            // The index is read before Insert. If Insert swaps in an auto-typed list, the count
            // was 0, so 0 is still the correct index.
            int index = ListInternal.Count;
            this.Insert(index, value);
            return index;
        }
        public virtual object AddNew() {
            // A read-only or fixed-size list throws even when an AddingNew handler would supply an
            // object.
            if (!AllowAddItem) {
                throw new InvalidOperationException("AddNew");
            }
            AddingNewEventArgs e = new AddingNewEventArgs();
            OnAddingNew(e);
            // An object supplied by the handler goes through Add and Insert, which commit it
            // immediately.
            if (e.NewObject != null) {
                Add(e.NewObject);
                return e.NewObject;
            }
            if (!AllowNew) {
                throw new InvalidOperationException("AddNew");
            }
            // Any previously added item is committed before the next one is created.
            FinishAddNew();
            if (bindingListInternal != null) {
                // The underlying IBindingList creates the item and raises its own events, which
                // are forwarded.
                lastAddedObject = bindingListInternal.AddNew();
            } else if (itemCtor != null) {
                // Here the source is not an IBindingList, so this instance raises ItemAdded
                // itself. The item stays pending in lastAddedObject until it is committed.
                lastAddedObject = itemCtor.Invoke(null);
                int index = ListInternal.Add(lastAddedObject);
                if (!SourceRaiseNotifications) {
                    OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
                }
            } else {
                throw new InvalidOperationException("AddNew");
            }
            return lastAddedObject;
        }
        public void FinishAddNew() {
            if (lastAddedObject == null) {
                return;
            }
            // The field is cleared before EndEdit, so each pending item gets EndEdit at most once.
            object item = lastAddedObject;
            lastAddedObject = null;
            IEditableObject editableItem = item as IEditableObject;
            if (editableItem != null) {
                editableItem.EndEdit();
            }
        }
        /// <summary>
        ///  Lock free this time.
        /// </summary>
        public void BeginEdit(object item) {
            // Null and non-IEditableObject items are ignored.
            if (item == null) {
                return;
            }
            IEditableObject editableItem = item as IEditableObject;
            if (editableItem != null) {
                editableItem.BeginEdit();
            }
        }
        public void EndEdit(object item) {
            if (item == null) {
                return;
            }
            IEditableObject editableItem = item as IEditableObject;
            if (editableItem != null) {
                editableItem.EndEdit();
            }
        }
        /// <summary>
        /// Lock free this time.
        /// </summary>
        public virtual void Clear() {
            // A plain list cannot report the clear itself, so Reset is raised here.
            this.ListInternal.Clear();
            if (!SourceRaiseNotifications) {
                OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
            }
        }
        /// <summary>
        /// Lock free this time.
        /// </summary>
        public virtual bool Contains(object value) {
            return ListInternal.Contains(value);
        }
        /// <summary>
        /// Lock free this time.
        /// </summary>
        public virtual void CopyTo(Array array, int index) {
            ListInternal.CopyTo(array, index);
        }
        protected override void Dispose(bool disposing) {
            if (disposing) {
                // Unsubscribing removes the underlying list's reference to this instance.
                UnregisterListChangedHandler();
            }
        }
        public virtual int Find(PropertyDescriptor prop, object key) {
            if (!SupportsSearching) {
                throw new InvalidOperationException("Find");
            }
            if (bindingListInternal != null) {
                return bindingListInternal.Find(prop, key);
            }
            return -1;
        }
        public int Find(string propertyName, object key) {
            // The property is looked up case-insensitively; an unknown name throws
            // InvalidOperationException.
            PropertyDescriptor prop = GetItemProperties(ListInternal).Find(propertyName, true);
            if (prop == null) {
                throw new InvalidOperationException("Find");
            }
            return Find(prop, key);
        }
        public virtual IEnumerator GetEnumerator() {
            return ListInternal.GetEnumerator();
        }
        /// <summary>
        /// Lock free this time.
        /// </summary>
        public virtual int IndexOf(object value) {
            return ListInternal.IndexOf(value);
        }
        public virtual void Insert(int index, object value) {
            if (!AllowAddItem) {
                throw new InvalidOperationException("Add");
            }
            FinishAddNew();
            // The first insert into an empty list with no DataSource retypes the list to the
            // value's runtime type, or to object for null. SetList raises Reset and
            // PropertyDescriptorChanged before ItemAdded.
            if (AutoAdjustItemType && ListInternal.Count == 0) {
                Type type = value == null ? typeof(object) : value.GetType();
                SetList(CreateIBindingListForType(type));
            }
            // Inserting at Count appends, so the same path serves both Add and Insert.
            if (index == ListInternal.Count) {
                ListInternal.Add(value);
            } else {
                ListInternal.Insert(index, value);
            }

            if (!SourceRaiseNotifications) {
                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
            }
            // The inserted item is committed immediately, so its EndEdit runs before Insert
            // returns.
            lastAddedObject = value;
            FinishAddNew();
        }
        /// <summary>
        /// Lock free this time.
        /// </summary>
        public virtual void Remove(object value) {
            if (!AllowRemove) {
                throw new InvalidOperationException("Remove");
            }
            int itemIndex = -1;
            // The index must be captured before removal; a value that is not in the list gives -1,
            // and then no event is raised.
            if (!SourceRaiseNotifications) {
                itemIndex = IndexOf(value);
            }

            ListInternal.Remove(value);

            if (itemIndex >= 0) {
                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, itemIndex));
            }
        }
        /// <summary>
        /// Lock free this time.
        /// </summary>
        public virtual void RemoveAt(int index) {
            if (!AllowRemove) {
                throw new InvalidOperationException("RemoveAt");
            }

            // For a plain list the index is passed straight to the event; IBindingList sources
            // report the deletion themselves.
            ListInternal.RemoveAt(index);

            if (!SourceRaiseNotifications) {
                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
            }
        }
        #endregion
        #region Extended IBindingList and IBindingListView members.

        #region IBindingList

        void IBindingListView.ApplySort(ListSortDescriptionCollection sorts) {
            if (!SupportsAdvancedSorting) {
                throw new InvalidOperationException("ApplySort");
            }
            if (bindingListViewInternal != null) {
                // Only the sort field is written, bypassing the Sort setter, so the sorts are
                // recorded as text without being parsed again.
                sort = GetSortString(sorts);
                bindingListViewInternal.ApplySort(sorts);
            }
        }
        void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction) {
            if (!SupportsSorting) {
                throw new InvalidOperationException("ApplySort");
            }
            if (bindingListInternal != null) {
                // Records a single-column sort string such as "Age DESC" before delegating the
                // sort.
                sort = GetSortString(property, direction);
                bindingListInternal.ApplySort(property, direction);
            }
        }
        void IBindingListView.RemoveFilter() {
            // Goes through the Filter setter, so ApplyFilter passes null to the underlying view.
            Filter = null;
        }
        void IBindingList.RemoveSort() {
            // Goes through the Sort setter, so it reaches the underlying list only when sort text
            // is stored. Empty text then makes ApplySort call RemoveSort there.
            Sort = null;
        }
        void IBindingList.AddIndex(PropertyDescriptor property) {
            // Forwarded only to an IBindingList source; plain lists throw NotSupportedException.
            if (bindingListInternal != null) {
                bindingListInternal.AddIndex(property);
                return;
            }
            throw new NotSupportedException("AddIndex");
        }
        void IBindingList.RemoveIndex(PropertyDescriptor property) {
            if (bindingListInternal != null) {
                bindingListInternal.RemoveIndex(property);
                return;
            }
            throw new NotSupportedException("RemoveIndex");
        }
        #endregion
        #endregion
        #region More

        /// <summary>
        /// Resets all list bindings.
        /// </summary>
        /// <param name="metadataChanged">Notifies to refresh the DataGridView or other controls.</param>
        public void ResetBindings(bool metadataChanged)
        {
            // The metadata event comes first, so binders refresh columns before rows.
            if (metadataChanged)
            {
                // Reset metadata as well.
                OnListChanged(new ListChangedEventArgs(ListChangedType.PropertyDescriptorChanged, null));
            }
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }
        public void ResetItem(int itemIndex)
        {
            // The index is not validated here.
            OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, itemIndex));
        }
        /// <summary>
        /// Follows the ShouldSerialize naming pattern used by designer serialization: AllowNew is
        /// written only when its internal flag is cleared.
        /// </summary>
        private bool ShouldSerializeAllowNew()
        {
            return !allowNewInternalFlag;
        }
        private bool ShouldSerializeFilter()
        {
            return !string.IsNullOrEmpty(Filter);
        }
        private bool ShouldSerializeSort()
        {
            return !string.IsNullOrEmpty(Sort);
        }
        #endregion

    }
}

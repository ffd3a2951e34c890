/*
 * Render area whose children are produced on demand from an arbitrary object that reflection shows
 * to have a parameterless C1PrintableGetTree method returning a Stream, or a C1PrintableGetImage
 * method returning an Image. Setting Object marks the content as stale. UpdateContent, reached
 * from fragment building, child serialization and GenerateInnerRenderObjects, then rebuilds it
 * once. A non-null tree stream is loaded as a C1PrintDocument whose body children and dictionary
 * items are moved into this object and its owning document; otherwise the image becomes a single
 * RenderImage child.
 */
using System;
using System.IO;
using System.Reflection;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.ComponentModel;

namespace C1.FenleVel
{
    /// <summary>
    /// Represents a <see cref="RenderArea"/> object whose content is generated
    /// from an object implementing <see cref="C1.FenleVel.IC1Printable"/>.
    /// </summary>
    public class RenderC1Printable : RenderArea 
    {
        /// <summary>
        /// Bit in the object's flag word that backs IgnoreObjectPageLayout; GetDefaultFlags sets
        /// it, so the inner document's page layout is ignored unless the bit is cleared.
        /// </summary>
        internal const int c_flgIgnoreObjectPageLayout = 0x0010;
        internal const int c_flgMaxRenderC1Printable = 0x0020;

        public RenderC1Printable()
        {
        }
        public RenderC1Printable(object obj)
            : this(null, obj)
        {
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderC1Printable(C1PrintDocument document)
            : base(document)
        {
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderC1Printable(C1PrintDocument document, object obj)
            : this(document)
        {
            Object = obj;
        }

        protected override bool ShouldSerializeChildren()
        {
            // Content is generated first so the base decision and the serialized children include
            // the objects built from Object.
            this.UpdateContent();
            return base.ShouldSerializeChildren();
        }
        private void BuildContentImage(Image image)
        {
            this.Children.Add(new RenderImage(this.Document, image));
        }
        /// <summary>
        /// Reads the stream from its start and disposes it afterwards. An empty stream adds
        /// nothing, and the image method is not tried then, because BuildContent falls back to the
        /// image only when the stream itself is null.
        /// </summary>
        private void BuildContentTree(Stream stream)
        {
            stream.Seek(0, SeekOrigin.Begin);
            if (stream.Length == 0)
                return;
            C1PrintDocument fld = C1PrintDocument.FromStream(stream); 
            ((IDisposable)stream).Dispose();
            stream = null;
            if (fld.Body.HasChildren)
            {
                // Each child is removed from the loaded body before being added here; taking index
                // 0 every time keeps the original order.
                while (fld.Body.Children.Count > 0)
                {
                    RenderObject ro = fld.Body.Children[0];
                    fld.Body.Children.RemoveAt(0);
                    this.Children.Add(ro);
                }

                // Dictionary items are held in _dictionaryItems until UpdateContent merges them
                // into this object's document, and the loaded dictionary is cleared.
                if (fld.Dictionary.Count > 0)
                {
                    this._dictionaryItems = new List<DictionaryItem>(fld.Dictionary.Count);
 
                    foreach (DictionaryItem item in fld.Dictionary)
                        this._dictionaryItems.Add(item);
                    
                    fld.Dictionary.Clear();
                }
            }
            // When the inner layout is honoured and differs from the document's current layout, a
            // new page with the inner layout is requested before this object.
            if (!IgnoreObjectPageLayout)
            {
                if (this.Document != null && this.Document.CurrentPageLayout != null)
                {
                    if (!this.Document.CurrentPageLayout.Compare(fld.PageLayout))
                        this.LayoutChangeBefore = new LayoutChangeNewPage(fld.PageLayout);
                }
            }
        }
        /// <summary>
        /// Clears previous children, builds new ones, then adds the net change in owned object
        /// count to the document's progress maximum; e.g. 2 objects before and 9 after raise
        /// ProgressMax by 7.
        /// </summary>
        private void BuildContent()
        {
            int count = GetOwnedObjectCount();

            ResetInnerRenderObjects();

            Stream fldStream = null;
            {
                MethodInfo info = GetTree();
                if (info != null)
                    fldStream = (Stream)info.Invoke(this._object, null);
            }
            if (fldStream != null)
            {
                BuildContentTree(fldStream);
            }
            else
            {
                Image i = null;
                {
                    MethodInfo info = GetImage();
                    if (info != null)
                        i = (Image)info.Invoke(this._object, null);
                }
                if (i != null)
                {
                    BuildContentImage(i);
                }
            }

            if (this.Document != null)
                this.Document.ProgressMax += GetOwnedObjectCount() - count;
        }
        /// <summary>
        /// Runs once per Object value. Inner dictionary items are copied only when this object
        /// belongs to a document, and any whose name already exists there are skipped, so the
        /// document's own entries win.
        /// </summary>
        private void UpdateContent()
        {
            if (this._contentGenerated)
                return;

            BuildContent();
            if (this._dictionaryItems != null && this.Document != null)
            {
                foreach (DictionaryItem item in this._dictionaryItems)
                {
                    if (!this.Document.Dictionary.ContainsItemName(item.Name))
                        this.Document.Dictionary.Add(item);
                }
                this._dictionaryItems = null;
            }
            this._contentGenerated = true;
        }

        #region ** Flags manipulation routines

        protected override int GetDefaultFlags()
        {
            return base.GetDefaultFlags() | c_flgIgnoreObjectPageLayout;
        }
        protected override bool GetDefaultClip()
        {
            return false;
        }

        #endregion

        #region ** protected routines

        /// <summary>
        /// Looks up a parameterless instance method named C1PrintableGetTree, public or not, and
        /// returns null when Object is null or no such method exists; GetImage does the same for
        /// C1PrintableGetImage.
        /// </summary>
        protected MethodInfo GetTree()
        {
            if (this._object == null)
                return null;

            return this._object.GetType().GetMethod("C1PrintableGetTree",
                (BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public),
                null,
                Utils.EmptyTypeArray,
                null);
        }
        protected MethodInfo GetImage()
        {
            if (this._object == null)
                return null;

            return this._object.GetType().GetMethod("C1PrintableGetImage",
                (BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public),
                null,
                Utils.EmptyTypeArray,
                null);
        }

        #endregion

        #region ** overrides 

        internal override RenderFragment InternalBuildFragment()
        {
            // Content is refreshed before the fragment is built so its children come from the
            // current Object.
            this.UpdateContent();

            RenderFragment f = new RenderC1PrintableFragment(this);
            this.BuildMainFragmentProcessChildren(f);
            return f;
        }
        public override void AssignFrom(RenderObject source, bool assignDataBinding, bool assignChildren, bool assignAnchors, bool assignHyperlink, bool assignName, bool assignStyle)
        {
            RenderC1Printable c1 = source as RenderC1Printable;
            if (c1 != null)
            {
                // The reference goes through the Object setter, so the copy regenerates its own
                // content rather than sharing generated children.
                this.Object = c1._object;
            }
            base.AssignFrom(source, assignDataBinding, assignChildren, assignAnchors, assignHyperlink, assignName, assignStyle);
        }
        #endregion

        #region ** public routines

        /// <summary>
        /// Using this method you can force the creation of the inner render objects.
        /// When you call this method several times, you should call <see cref="ResetInnerRenderObjects"/> after each call.
        /// </summary>
        public void GenerateInnerRenderObjects()
        {
            this.UpdateContent();
        }
        /// <summary>
        /// Using this method you can remove the inner generated render objects.
        /// You need to call this method after calling <see cref="GenerateInnerRenderObjects"/>.
        /// </summary>
        public void ResetInnerRenderObjects()
        {
            if (this.HasChildren)
            {
                // Removes children from the last index to the first.
                for (int i = this.Children.Count - 1; i >= 0; i--)
                    this.Children.RemoveAt(i);
            }
        }

        #endregion
        #region ** properties

        /// <summary>
        /// Gets or sets the object implementing <see cref="IC1Printable"/>.
        /// </summary>
        public object Object
        {
            get { return this._object; }
            set
            {
                // Assigning the same reference does nothing; any other value, including null,
                // marks content for regeneration, and a non-null object with neither method
                // throws.
                if (this._object == value)
                    return;
                this._contentGenerated = false;
                this._object = value;

                if (this._object == null)
                    return;

                if (this.GetTree() == null && this.GetImage() == null)
                    throw new Exception(Strings.RenderC1Printable.Errors.NoIC1Printable);
            }
        }

        /// <summary>
        /// Gets or sets whether C1PrintDocument should ignore the inner document PageLayout.
        /// </summary>
        public bool IgnoreObjectPageLayout
        {
            get { return this.GetFlag(c_flgIgnoreObjectPageLayout); }
            set { this.SetFlag(c_flgIgnoreObjectPageLayout, value); }
        }
        #endregion

        #region ** private members

        private object _object = null;
        private List<DictionaryItem> _dictionaryItems = null;
        /// <summary>
        /// Starts true so that, while no Object has been set, UpdateContent does no generation
        /// work.
        /// </summary>
        private bool _contentGenerated = true;

        #endregion
    }

    /// <summary>
    /// Represents a fragment which was generated from a <see cref="RenderC1Printable"/> object.
    /// </summary>
    public class RenderC1PrintableFragment : RenderAreaFragment
    {
        /// <summary>
        /// Initializes a new instance of the RenderC1PrintableFragment.
        /// </summary>
        internal RenderC1PrintableFragment()
        {
        }
        internal RenderC1PrintableFragment(RenderObject ro)
            : base(ro)
        {
        }

        /// <summary>
        /// Gets the <see cref="RenderC1Printable"/> represented by this <see cref="RenderC1PrintableFragment"/> object.
        /// </summary>
        public RenderC1Printable RenderObject
        {
            get { return (RenderC1Printable)base.RenderObject; }
        }
    }
}

using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// Represents a drawing made with the .NET <see cref="System.Drawing.Graphics"/> methods:
	/// what is drawn on <see cref="Graphics"/> is recorded into a metafile, which is shown as the
	/// content of the object.
	/// </summary>
	[C1ClassSerialization(true)]
	public class RenderGraphics : RenderObject
	{
		private Metafile _metafile;
		private Graphics _graphics;

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="RenderGraphics"/> class.
		/// </summary>
		public RenderGraphics()
			: this(null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderGraphics"/> class.
		/// </summary>
		/// <param name="document">The document of the object.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderGraphics(C1PrintDocument document)
			: base(document)
		{
		}
		#endregion

		#region Serialization
		[XmlElement("Metafile")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		private C1DData _metafileData
		{
			get { return new C1DData(GraphicsUtils.WriteMetafileToMemory(Metafile)); }
			set { SetMetafile(value.Data == null ? null : GraphicsUtils.ReadMetafileFromMemory(value.Data)); }
		}

		[System.Reflection.Obfuscation(Exclude = true)]
		private bool ShouldSerializeMetafile()
		{
			return Metafile != null;
		}
		#endregion

		#region Private
		/// <summary>
		/// Ends the recording, so the metafile holds everything drawn so far.
		/// </summary>
		private void CloseGraphics()
		{
			if (_graphics != null)
			{
				_graphics.Dispose();
				_graphics = null;
			}
		}

		private void SetMetafile(Metafile value)
		{
			CloseGraphics();
			_metafile = value;
		}

		/// <summary>
		/// Creates the metafile to record into, compatible with the device the document is
		/// created for (the screen when there is no document).
		/// </summary>
		private Metafile CreateMetafile()
		{
			Graphics reference = Document == null ? null : Document.CreationGraphics;
			bool disposeReference = reference == null;
			if (disposeReference)
				reference = Graphics.FromHwnd(IntPtr.Zero);
			EmfType emfType = Document == null ? EmfType.EmfPlusDual : Document.EmfType;
			IntPtr hdc = reference.GetHdc();
			try
			{
				return new Metafile(hdc, emfType);
			}
			finally
			{
				reference.ReleaseHdc(hdc);
				if (disposeReference)
					reference.Dispose();
			}
		}
		#endregion

		#region Overrides
		internal override RenderFragment InternalBuildFragment()
		{
			RenderGraphicsFragment fragment = new RenderGraphicsFragment(this);
			BuildMainFragmentProcessChildren(fragment);
			return fragment;
		}

		/// <summary>
		/// Copies the properties of another render object to this one; the drawing of a source
		/// RenderGraphics is shared, not copied.
		/// </summary>
		public override void AssignFrom(RenderObject source, bool assignDataBinding, bool assignChildren,
			bool assignAnchors, bool assignHyperlink, bool assignName, bool assignStyle)
		{
			base.AssignFrom(source, assignDataBinding, assignChildren, assignAnchors, assignHyperlink, assignName, assignStyle);
			RenderGraphics src = source as RenderGraphics;
			if (src != null)
				SetMetafile(src.Metafile);
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Gets the <see cref="System.Drawing.Graphics"/> to draw on. The first call starts a new
		/// recording (dropping any previous drawing); the recording ends when
		/// <see cref="Metafile"/> is read.
		/// </summary>
		public Graphics Graphics
		{
			get
			{
				if (_graphics == null)
				{
					_metafile = CreateMetafile();
					_graphics = Graphics.FromImage(_metafile);
				}
				return _graphics;
			}
		}

		/// <summary>
		/// Gets or sets the metafile with the drawing. Reading it ends a recording started by
		/// <see cref="Graphics"/>.
		/// </summary>
		public Metafile Metafile
		{
			get
			{
				CloseGraphics();
				return _metafile;
			}
			set { SetMetafile(value); }
		}
		#endregion
	}
}

/*
 * Describes how an image is placed in its area and how far content sits from each edge, as two
 * small value types. ImageAlign packs five on/off options into one integer bitmask next to two
 * alignment enums. Offsets holds four Unit margins. Each setting in both types has a matching
 * string expression field that the code here only stores. Both are structs, so a property set on a
 * copy, including the value returned by Default, leaves the source unchanged.
 */
namespace C1.FenleVel
{
	public struct ImageAlign : IImageAlign
	{
		/// <summary>
		/// Each option owns one distinct power-of-two bit, so any combination fits in _flags
		/// without overlap; a new option needs an unused bit such as 0x0020.
		/// </summary>
		internal const int	c_flgStretchHorz = 0x0001;
		internal const int	c_flgStretchVert = 0x0002;
		internal const int	c_flgKeepAspectRatio = 0x0004;
		internal const int	c_flgTileHorz = 0x0008;
		internal const int	c_flgTileVert = 0x0010;

		ImageAlignHorzEnum	_alignHorz;
		ImageAlignVertEnum	_alignVert;
		/// <summary>
		/// Backing store for StretchHorz, StretchVert, KeepAspectRatio, TileHorz and TileVert, read
		/// and written only through GetFlag and SetFlag.
		/// </summary>
		int _flags;

		/// <summary>
		/// Expression texts paired with each setting; the constructor sets them all to null and
		/// nothing in this struct reads them.
		/// </summary>
		string				_alignHorzExpr;
		string				_alignVertExpr;
		string				_stretchHorzExpr;
		string				_stretchVertExpr;
		string				_keepAspectRatioExpr;
		string				_tileHorzExpr;
		string				_tileVertExpr;

		public ImageAlign(ImageAlignHorzEnum alignHorz, ImageAlignVertEnum alignVert,
			bool stretchHorz, bool stretchVert, bool keepAspectRatio,
			bool tileHorz, bool tileVert)
		{
			_alignHorz = alignHorz;
			_alignVert = alignVert;

			// Builds the mask from zero, so only the options passed as true end up set; for
			// example, stretchHorz and keepAspectRatio alone give 0x0001 | 0x0004 = 0x0005.
			_flags = 0;
			if (stretchHorz)
				_flags |= c_flgStretchHorz;
			if (stretchVert)
				_flags |= c_flgStretchVert;
			if (keepAspectRatio)
				_flags |= c_flgKeepAspectRatio;
			if (tileHorz)
				_flags |= c_flgTileHorz;
			if (tileVert)
				_flags |= c_flgTileVert;

			_alignHorzExpr = null;
			_alignVertExpr = null;
			_stretchHorzExpr = null;
			_stretchVertExpr = null;
			_keepAspectRatioExpr = null;
			_tileHorzExpr = null;
			_tileVertExpr = null;
		}

		/// <summary>
		/// True if any bit of the mask is set; every caller passes a single-bit constant, so this
		/// tests exactly one option.
		/// </summary>
		private bool GetFlag(int flagMask)
		{
			return (_flags & flagMask) != 0;
		}

		/// <summary>
		/// ORs the bit in for true and ANDs with the complement for false, so the other options
		/// stay as they were.
		/// </summary>
		private void SetFlag(int flagMask, bool value)
		{
			if (value)
				_flags |= flagMask;
			else
				_flags &= ~flagMask;
		}

		//---------------------------------------------------------------
		// ToString

		public override string ToString()
		{
			// The doubled braces print literal braces, giving output like "{AlignHorz: Left,
			// AlignVert: Top, StretchHorz: False, ...}".
			return string.Format("{{AlignHorz: {0}, AlignVert: {1}, StretchHorz: {2}, StretchVert: {3}, KeepAspectRatio: {4}, TileHorz: {5}, TileVert: {6}}}",
				AlignHorz, AlignVert, StretchHorz, StretchVert, KeepAspectRatio, TileHorz, TileVert);
		}
		//---------------------------------------------------------------
		// Properties - AlignHorz

		public ImageAlignHorzEnum AlignHorz
		{
			get { return _alignHorz; }
			set { _alignHorz = value; }
		}

		//---------------------------------------------------------------
		// Properties - AlignVert

		public ImageAlignVertEnum AlignVert
		{
			get { return _alignVert; }
			set { _alignVert = value; }
		}

		//---------------------------------------------------------------
		// Properties - StretchHorz

		public bool StretchHorz
		{
			get { return GetFlag(c_flgStretchHorz); }
			set { SetFlag(c_flgStretchHorz, value); }
		}

		//---------------------------------------------------------------
		// Properties - StretchVert 

		public bool StretchVert
		{
			get { return GetFlag(c_flgStretchVert); }
			set { SetFlag(c_flgStretchVert, value); }
		}

		//---------------------------------------------------------------
		// Properties - KeepAspectRatio

		public bool KeepAspectRatio
		{
			get { return GetFlag(c_flgKeepAspectRatio); }
			set { SetFlag(c_flgKeepAspectRatio, value); }
		}

		//---------------------------------------------------------------
		// Properties - TileHorz 

		public bool TileHorz
		{
			get { return GetFlag(c_flgTileHorz); }
			set { SetFlag(c_flgTileHorz, value); }
		}

		//---------------------------------------------------------------
		// Properties - TileVert 

		public bool TileVert
		{
			get { return GetFlag(c_flgTileVert); }
			set { SetFlag(c_flgTileVert, value); }
		}

		//---------------------------------------------------------------
		// Properties - BestFit

		public bool BestFit
		{
			// Not stored separately; true only when both stretch bits and the aspect bit are all
			// set (0x0007 within the mask).
			get { return StretchHorz && StretchVert && KeepAspectRatio; }
			set
			{
				// Skips the work when the combined state already matches, so setting true on a
				// mask of 0x0007 changes nothing.
				if (BestFit == value)
					return;
				if (value)
				{
					SetFlag(c_flgStretchHorz, true);
					SetFlag(c_flgStretchVert, true);
					SetFlag(c_flgKeepAspectRatio, true);
				}
				else
				{
					// Turning BestFit off clears only the aspect bit; 0x0007 becomes 0x0003, so
					// both stretch options stay on.
					SetFlag(c_flgKeepAspectRatio, false);
				}
			}
		}
		//---------------------------------------------------------------
		// Properties - Exprs

		public string AlignHorzExpr
		{
			get { return _alignHorzExpr; }
			set { _alignHorzExpr = value; }
		}

		public string AlignVertExpr
		{
			get { return _alignVertExpr; }
			set { _alignVertExpr = value; }
		}

		public string StretchHorzExpr
		{
			get { return _stretchHorzExpr; }
			set { _stretchHorzExpr = value; }
		}

		public string StretchVertExpr
		{
			get { return _stretchVertExpr; }
			set { _stretchVertExpr = value; }
		}

		public string KeepAspectRatioExpr
		{
			get { return _keepAspectRatioExpr; }
			set { _keepAspectRatioExpr = value; }
		}

		public string TileHorzExpr
		{
			get { return _tileHorzExpr; }
			set { _tileHorzExpr = value; }
		}

		public string TileVertExpr
		{
			get { return _tileVertExpr; }
			set { _tileVertExpr = value; }
		}

		//---------------------------------------------------------------

		public static ImageAlign Default
		{
			get { return s_Default; }
		}

		/// <summary>
		/// Left/Top alignment with only KeepAspectRatio set (mask 0x0004), so BestFit reads false
		/// for the default.
		/// </summary>
		static ImageAlign s_Default = new ImageAlign(
			ImageAlignHorzEnum.Left, ImageAlignVertEnum.Top,
			false, false, true, false, false);

	} // struct ImageAlign

	/// <summary>
	/// Four Unit margins, one per side, each with an optional expression string that the
	/// constructors leave null.
	/// </summary>
	public struct Offsets : IOffsets
	{
		private Unit _left, _top, _right, _bottom;
		string _leftExpr, _topExpr, _rightExpr, _bottomExpr;

		public Offsets(string left, string top, string right, string bottom)
		{
			_left = new Unit(left);
			_top = new Unit(top);
			_right = new Unit(right);
			_bottom = new Unit(bottom);
			_leftExpr = null;
			_topExpr = null;
			_rightExpr = null;
			_bottomExpr = null;
		}

		/// <summary>
		/// Parses the string once and assigns the same result to all four sides.
		/// </summary>
		public Offsets(string all)
		{
			_left = new Unit(all);
			_top = _left;
			_right = _left;
			_bottom = _left;
			_leftExpr = null;
			_topExpr = null;
			_rightExpr = null;
			_bottomExpr = null;
		}

		public Offsets(Unit all)
		{
			_left = all;
			_top = all;
			_right = all;
			_bottom = all;
			_leftExpr = null;
			_topExpr = null;
			_rightExpr = null;
			_bottomExpr = null;
		}

		public Unit Left
		{
			get { return _left; }
			set { _left = value; }
		}

		public Unit Top
		{
			get { return _top; }
			set { _top = value; }
		}

		public Unit Right
		{
			get { return _right; }
			set { _right = value; }
		}

		public Unit Bottom
		{
			get { return _bottom; }
			set { _bottom = value; }
		}

		/// <summary>
		/// Write-only shortcut that assigns one value to every side through the individual setters;
		/// there is no getter because the sides may differ.
		/// </summary>
		public Unit All
		{
			set
			{
				Left = value;
				Top = value;
				Right = value;
				Bottom = value;
			}
		}

		public string LeftExpr
		{
			get { return _leftExpr; }
			set { _leftExpr = value; }
		}

		public string TopExpr
		{
			get { return _topExpr; }
			set { _topExpr = value; }
		}

		public string RightExpr
		{
			get { return _rightExpr; }
			set { _rightExpr = value; }
		}

		public string BottomExpr
		{
			get { return _bottomExpr; }
			set { _bottomExpr = value; }
		}
	} // struct Offsets
}

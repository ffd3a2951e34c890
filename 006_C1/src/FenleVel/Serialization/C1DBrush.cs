using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Security.Permissions;
using System.Xml;
using System.Xml.Serialization;

#if TALLEREN
using C1.C1Zip;
using C1.TalleRen;
using C1Rpt = C1.TalleRen;
#else
using C1.C1Zip;
using C1.FenleVel;
using C1Rpt = C1.FenleVel;
#endif

namespace C1.FenleVel.Serialization
{
	[C1ClassSerialization(true)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class C1DBrush
	{
		Type			_brushType;

        [XmlAttribute("Color")]
        Color           _color;

        [XmlAttribute("HatchStyle")]
        HatchStyle      _hatchStyle;
        [XmlAttribute("ForegroundColor")]
        Color           _foregroundColor;
        [XmlAttribute("BackgroundColor")]
        Color           _backgroundColor;

                        float[]     _blendFactors;
                        float[]     _blendPositions;
        [XmlAttribute("GammaCorrection")]
                        bool        _gammaCorrection;
                        Color[]     _interpolationColorsColors;
                        float[]     _interpolationColorsPositions;
                        Color[]     _linearColors;
                        RectangleF  _rectangle;
                        float[]     _transform;
        [XmlAttribute("WrapMode")] 
						WrapMode    _wrapMode;

        [XmlAttribute("CenterColor")]
                        Color       _centerColor;
                        PointF      _centerPoint;
                        PointF      _focusScales;
                        Color[]     _surroundColors;

                        Image       _image;

        [EditorBrowsable(EditorBrowsableState.Never)]
		public C1DBrush()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
		public C1DBrush(Brush brush)
        {
			_brushType = brush.GetType();

            SolidBrush solidBrush = brush as SolidBrush;
            if (solidBrush != null)
            {
                _color = solidBrush.Color;
				return;
            }

            HatchBrush hatchBrush = brush as HatchBrush;
            if (hatchBrush != null)
            {
                _hatchStyle = hatchBrush.HatchStyle;
                _foregroundColor = hatchBrush.ForegroundColor;
                _backgroundColor = hatchBrush.BackgroundColor;
				return;
            }

            LinearGradientBrush linearGradientBrush = brush as LinearGradientBrush;
            if (linearGradientBrush != null)
            {
                if (linearGradientBrush.Blend != null)
                {
                    _blendFactors = linearGradientBrush.Blend.Factors;
                    _blendPositions = linearGradientBrush.Blend.Positions;
                }

                _gammaCorrection = linearGradientBrush.GammaCorrection;

                if (GraphicsUtils.IsLinearGradientBrushHasInterpolationColors(linearGradientBrush))
                {
                    if (linearGradientBrush.InterpolationColors != null)
                    {
                        _interpolationColorsColors = linearGradientBrush.InterpolationColors.Colors;
                        _interpolationColorsPositions = linearGradientBrush.InterpolationColors.Positions;
                    }
                }
                else
                {
                    _interpolationColorsColors = null;
                    _interpolationColorsPositions = null;
                }

                _linearColors = linearGradientBrush.LinearColors;
                _rectangle = linearGradientBrush.Rectangle;

                if (linearGradientBrush.Transform != null)
                    _transform = linearGradientBrush.Transform.Elements;

                _wrapMode = linearGradientBrush.WrapMode;
				return;
            }

            PathGradientBrush pathGradientBrush = brush as PathGradientBrush;
            if (pathGradientBrush != null)
            {
                if (pathGradientBrush.Blend != null)
                {
                    _blendFactors = pathGradientBrush.Blend.Factors;
                    _blendPositions = pathGradientBrush.Blend.Positions;
                }
                _centerColor = pathGradientBrush.CenterColor;
                _centerPoint = pathGradientBrush.CenterPoint;
                _focusScales = pathGradientBrush.FocusScales;

                try
                {
                    if (pathGradientBrush.InterpolationColors != null)
                    {
                        _interpolationColorsColors = pathGradientBrush.InterpolationColors.Colors;
                        _interpolationColorsPositions = pathGradientBrush.InterpolationColors.Positions;
                    }
                }
                catch
                {
                    _interpolationColorsColors = null;
                    _interpolationColorsPositions = null;
                }

                _rectangle = pathGradientBrush.Rectangle;
                _surroundColors =  pathGradientBrush.SurroundColors;
                

                if (pathGradientBrush.Transform != null)
                    _transform = pathGradientBrush.Transform.Elements;

                _wrapMode = pathGradientBrush.WrapMode;
                return;
            }

            TextureBrush textureBrush = brush as TextureBrush;
            if (textureBrush != null)
            {
				_image = textureBrush.Image;
                if (textureBrush.Transform != null)
					_transform = textureBrush.Transform.Elements;
                    _wrapMode = textureBrush.WrapMode;
			}
        }

        [XmlAttribute("BrushType")]
        string BrushType
        {
            get
            {
                if (_brushType == typeof(SolidBrush))
                    return "SolidBrush";
                if (_brushType == typeof(HatchBrush))
                    return "HatchBrush";
                if (_brushType == typeof(LinearGradientBrush))
                    return "LinearGradientBrush";
                if (_brushType == typeof(PathGradientBrush))
                    return "PathGradientBrush";
                if (_brushType == typeof(TextureBrush))
                    return "TextureBrush";
                throw new Exception(String.Format(Strings.C1DBrush.Errors.UnknownBrushType, _brushType.FullName));
            }
            set
            {
                switch (value)
                {
                    case "SolidBrush":
                        _brushType = typeof(SolidBrush);
                        break;
                    case "HatchBrush":
                        _brushType = typeof(HatchBrush);
                        break;
                    case "LinearGradientBrush":
                        _brushType = typeof(LinearGradientBrush);
                        break;
                    case "PathGradientBrush":
                        _brushType = typeof(PathGradientBrush);
                        break;
                    case "TextureBrush":
                        _brushType = typeof(TextureBrush);
                        break;
                    default:
                        throw new Exception(String.Format(Strings.C1DBrush.Errors.UnknownBrushType, value));
                }
            }
        }

		#region Serialization ShouldSerialize

		// ShouldSerialize functions

		// "Color" Property
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeColor()
		{
			return (_brushType == typeof(SolidBrush));
		}

		// "HatchStyle" Property
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeHatchStyle()
		{
			return (_brushType == typeof(HatchBrush));
		}

		// "ForegroundColor" Property
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeForegroundColor()
		{
			return (_brushType == typeof(HatchBrush));
		}

		// "BackgroundColor" Property
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeBackgroundColor()
		{
			return (_brushType == typeof(HatchBrush));
		}

		// "GammaCorrection" Property
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeGammaCorrection()
		{
			return (_brushType == typeof(LinearGradientBrush)); // Only for LinearGradientBrush
		}

		// "WrapMode" Property
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeWrapMode()
		{
			return (_brushType == typeof(LinearGradientBrush) || _brushType == typeof(PathGradientBrush)); // Only for LinearGradientBrush & PathGradientBrush
		}

		// "CenterColor" Property
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeCenterColor()
		{
			return (_brushType == typeof(PathGradientBrush));
		}

		// "Image" Property
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeImage()
		{
			return (_image != null && _brushType == typeof(TextureBrush));
		}

		#region Brush Property

		// "CenterPoint" Property
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeCenterPoint()
		{
			return (_brushType == typeof(PathGradientBrush));
		}

		// "Rectangle" Property
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeRectangle()
		{
			return (_brushType == typeof(LinearGradientBrush) || _brushType == typeof(PathGradientBrush));
		}

		// "FocusScales" Property
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeFocusScales()
		{
			return (_brushType == typeof(PathGradientBrush));
		}

        #endregion

		#endregion Serialization ShouldSerialize

        [XmlAttribute("BlendFactors")]
        [DefaultValue(null)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        string BlendFactors
        {
            get
            {
                return Utils.FloatArrayToString(_blendFactors);
            }
            set
            {
                _blendFactors = Utils.FloatArrayFromString(value);
            }
        }

        [XmlAttribute("BlendPositions")]
        [DefaultValue(null)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        string BlendPositions
        {
            get
            {
                return Utils.FloatArrayToString(_blendPositions);
            }
            set
            {
                _blendPositions = Utils.FloatArrayFromString(value);
            }
        }

        [XmlAttribute("InterpolationColorsColors")]
        [DefaultValue(null)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        string InterpolationColorsColors
        {
            get
            {
                return Utils.ColorArrayToString(_interpolationColorsColors);
            }
            set
            {
                _interpolationColorsColors = Utils.ColorArrayFromString(value);
            }
        }

        [XmlAttribute("InterpolationColorsPositions")]
        [DefaultValue(null)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        string InterpolationColorsPositions
        {
            get
            {
                return Utils.FloatArrayToString(_interpolationColorsPositions);
            }
            set
            {
                _interpolationColorsPositions = Utils.FloatArrayFromString(value);
            }
        }

        [XmlAttribute("LinearColors")]
        [DefaultValue(null)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        string LinearColors
        {
            get
            {
                return Utils.ColorArrayToString(_linearColors);
            }
            set
            {
                _linearColors = Utils.ColorArrayFromString(value);
            }
        }

        [XmlAttribute("Rectangle")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        string Rectangle
        {
            get
            {
                return Utils.RectangleFToString(_rectangle);
            }
            set
            {
                _rectangle = Utils.RectangleFFromString(value);
            }
        }

        [XmlAttribute("Transform")]
        [DefaultValue(null)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        string Transform
        {
            get
            {
                return Utils.FloatArrayToString(_transform);
            }
            set
            {
                _transform = Utils.FloatArrayFromString(value);
            }
        }

        [XmlAttribute("CenterPoint")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        string CenterPoint
        {
            get
            {
                return Utils.PointFToString(_centerPoint);
            }
            set
            {
                _centerPoint = Utils.PointFFromString(value);
            }
        }

        [XmlAttribute("FocusScales")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        string FocusScales
        {
            get
            {
                return Utils.PointFToString(_focusScales);
            }
            set
            {
                _focusScales = Utils.PointFFromString(value);
            }
        }

        [XmlAttribute("SurroundColors")]
        [DefaultValue(null)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        string SurroundColors
        {
            get
            {
                return Utils.ColorArrayToString(_surroundColors);
            }
            set
            {
                _surroundColors = Utils.ColorArrayFromString(value);
            }
        }

        [XmlElement("Image")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        C1DImageData Image
        {
            get
            {
                return new C1DImageData(_image);
            }
            set
            {
                _image = value.Image;
            }
        }


        Blend BuildBlend()
        {
            if (_blendFactors == null || _blendPositions == null)
                return null;
            Blend result = new Blend(_blendFactors.Length);
            for (int i = 0; i < _blendFactors.Length; i++)
            {
                result.Factors[i] = _blendFactors[i];
                result.Positions[i] = _blendPositions[i];
            }
            return result;
        }

        ColorBlend BuildInterpolationColors()
        {
            if (_interpolationColorsColors == null || _interpolationColorsPositions == null)
                return null;
            ColorBlend result = new ColorBlend(_interpolationColorsColors.Length);
            for (int i = 0; i < _interpolationColorsColors.Length; i++)
            {
                result.Colors[i] = _interpolationColorsColors[i];
                result.Positions[i] = _interpolationColorsPositions[i];
            }
            return result;
        }

        Matrix BuildTransform()
        {
            if (_transform == null)
                return null;
            return new Matrix(_transform[0], _transform[1], _transform[2], _transform[3], _transform[4], _transform[5]);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
		public Brush BuildBrush()
        {
            if (_brushType == typeof(SolidBrush))
                return new SolidBrush(_color);
            if (_brushType == typeof(HatchBrush))
                return new HatchBrush( _hatchStyle, _foregroundColor, _backgroundColor);

            if (_brushType == typeof(LinearGradientBrush))
            {
                LinearGradientBrush brush = new LinearGradientBrush( _rectangle, _linearColors[0], _linearColors[1], 0,false);
                Blend blend = this.BuildBlend();
                if (blend != null)
                    brush.Blend = blend;
                brush.GammaCorrection = _gammaCorrection;
                ColorBlend interpolationColors = this.BuildInterpolationColors();
                if (interpolationColors != null)
                    brush.InterpolationColors = interpolationColors;

                brush.Transform = this.BuildTransform();

                brush.WrapMode = _wrapMode;
                return brush;
            }
         
            if (_brushType == typeof(PathGradientBrush))
            {
                PathGradientBrush brush = new PathGradientBrush(new PointF[] {
                    new PointF(_rectangle.Left, _rectangle.Top), new PointF(_rectangle.Right, _rectangle.Top),
                    new PointF(_rectangle.Right, _rectangle.Bottom), new PointF(_rectangle.Left, _rectangle.Bottom) });

                brush.Blend = this.BuildBlend();
                brush.CenterColor = _centerColor;
                brush.CenterPoint = _centerPoint;
                brush.FocusScales = _focusScales;

                ColorBlend interpolationColors = this.BuildInterpolationColors();
                if (interpolationColors != null)
                    brush.InterpolationColors = interpolationColors;
          
                brush.SurroundColors = _surroundColors;
       
                brush.Transform = this.BuildTransform();
                brush.WrapMode = _wrapMode;
                return brush;
            }

            if (_brushType == typeof(TextureBrush))
            {
                return new TextureBrush(_image) { Transform = this.BuildTransform(), WrapMode = _wrapMode };
            }
            return null;
        }
    }

	#region C1DImageData

	[TypeConverterAttribute(typeof(C1DImageData.TypeConverter))]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class C1DImageData
    {
        Image _image;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public C1DImageData(Image image)
        {
            _image = image;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public Image Image
        {
            get
            {
                return _image;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public class TypeConverter : TypeConverterBase
        {
            static string Encode(Image image)
            {
                if (image == null)
                    return null;
				
                MemoryStream stream = GraphicsUtils.SaveImageToStream(image, image.RawFormat);
                if (stream == null)
                    stream = GraphicsUtils.SaveImageToStream(image, ImageFormat.Png);
                if (stream == null)
                    return null;
                return Convert.ToBase64String( stream.Compress( CompressionLevelEnum.BestCompression).ToArray());
            }

            static Image Decode(string str)
            {
                MemoryStream compressedStream = new MemoryStream(Convert.FromBase64String(str));
                Stream stream;
                try
                {
                    stream = compressedStream.Decompress();
                    compressedStream.Dispose();
                }
                catch (C1.C1Zip.ZLib.ZStreamException)
                {
                    stream = compressedStream;
                }
                return Image.FromStream(stream);
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
	        protected override object ObjFromString(string str)
            {
                return new C1DImageData(Decode(str));
            }
            [EditorBrowsable(EditorBrowsableState.Never)]
	        protected override string StringFromObj(object o)
            {
                return Encode(((C1DImageData)o).Image);
            }
        }
    }
	#endregion C1DImageData

	#region C1DIconData

	[EditorBrowsable(EditorBrowsableState.Never)]
    [TypeConverterAttribute(typeof(C1DIconData.TypeConverter))]
    public sealed class C1DIconData
    {
        Icon _icon;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public C1DIconData(Icon icon)
        {
            _icon = icon;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public Icon Icon
        {
            get
            {
                return _icon;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public class TypeConverter : TypeConverterBase
        {
            static string Encode(Icon icon)
            {
                if (icon == null)
                    return null;
                using(MemoryStream stream = new MemoryStream())
                {
                    icon.Save(stream);
                    return Convert.ToBase64String(stream.Compress(CompressionLevelEnum.BestCompression).ToArray());
                }
            }

            static Icon Decode(string str)
            {
                MemoryStream compressedStream = new MemoryStream(Convert.FromBase64String(str));
                Stream stream;
                try
                {
                    stream = compressedStream.Decompress();
                } 
                catch (C1.C1Zip.ZLib.ZStreamException)
                {
                    stream = compressedStream;
                }
                return new Icon(stream);
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
	        protected override object ObjFromString(string str)
            {
                return new C1DIconData(Decode(str));
            }
            [EditorBrowsable(EditorBrowsableState.Never)]
	        protected override string StringFromObj(object o)
            {
                return Encode(((C1DIconData)o).Icon);
            }
        }
	}
	#endregion C1DIconData

	#region C1DData

	[TypeConverterAttribute(typeof(C1DData.TypeConverter))]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class C1DData
    {
        byte[] _data;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public C1DData(byte[] data)
        {
            _data = data;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte[] Data
        {
            get
            {
                return _data;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public class TypeConverter : TypeConverterBase
        {
            static string Encode(byte[] data)
            {
                if (data == null)
                    return null;
                MemoryStream stream = new MemoryStream();
                stream.Write(data, 0, data.Length);
                return Convert.ToBase64String(stream.Compress(CompressionLevelEnum.BestCompression).ToArray());
            }

            static byte[] Decode(string str)
            {
                using(MemoryStream compressedStream = new MemoryStream(Convert.FromBase64String(str)))
                {
                    MemoryStream stream;
                    try
                    {
                        stream = compressedStream.Decompress();

                    }
                    catch (C1.C1Zip.ZLib.ZStreamException)
                    {
                        stream = compressedStream;
                    }
                    return stream.ToArray();
                }
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
	        protected override object ObjFromString(string str)
            {
                return new C1DData(Decode(str));
            }
            [EditorBrowsable(EditorBrowsableState.Never)]
	        protected override string StringFromObj(object o)
            {
                return Encode(((C1DData)o).Data);
            }
        }
    }//class C1DData


	#endregion C1DData
}

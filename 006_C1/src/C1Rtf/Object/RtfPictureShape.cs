using System;
using System.Drawing;
using System.Xml;
using C1.C1Rtf.Canvas;

namespace C1.C1Rtf.Object
{
	/// <summary>
	/// Contains the shape object with picture.
	/// </summary>
	internal class RtfPictureShape : RtfShape, IDocumentContent, IParagraphContent, IContent
	{
		private RtfPicture _nonShapePicture;

		/// <summary>
		/// Initializes a new instance of the <see cref="RtfPictureShape"/> class.
		/// </summary>
		/// <param name="img">Image of the shape.</param>
		public RtfPictureShape(Image img)
			: this(null, img)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RtfPictureShape"/> class.
		/// </summary>
		/// <param name="owner">Owner of the group.</param>
		internal RtfPictureShape(RtfObject owner)
			: this(owner, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RtfPictureShape"/> class.
		/// </summary>
		/// <param name="owner">Owner of the shape.</param>
		/// <param name="img">Image of the shape.</param>
		internal RtfPictureShape(RtfObject owner, Image img)
			: base(owner)
		{
			if (img != null)
				this.Picture = new RtfPicture(img);
		}

		#region Reading

		/// <summary>
		/// Reads object from RTF format.
		/// </summary>
		/// <param name="reader">RTF reader.</param>
		internal override void Read(RtfReader reader)
		{
			// Created only when a picprop keyword is seen, so sp groups read before it are skipped
			// rather than collected.
			RtfParamCollection param = null;
			int depth = reader.Depth;
			// Reads until the group that was open on entry closes, i.e. a closed ordinary group at
			// a depth lower than the starting one.
			while (reader.Read())
			{
				switch (reader.ElementType)
				{
					case RtfElementType.NameAttribute:
						switch (reader.Name)
						{
							case "pict":
								this.Picture = new RtfPicture(this);
								break;
							// The fallback picture is kept apart from Picture, so Write always
							// emits both copies from Picture alone.
							case "nonshppict":
								this._nonShapePicture = new RtfPicture(this);
								this._nonShapePicture.Read(reader);
								break;
							case "picprop":
								param = new RtfParamCollection(this);
								break;
							case "sp":
								if (param != null)
									param.Read(reader);
								break;
							// The first unknown name after pict starts the picture body: the shape
							// parameters are committed, the element is pushed back with Repeat,
							// and RtfPicture.Read consumes the rest of the group itself.
							default:
								if (this.Picture != null)
								{
									if (param != null)
										this.Parameters = param;
									reader.Repeat();
									this.Picture.Read(reader);
								}
								else
									RtfInnerDocument.RtfFormat(reader);
								break;
						}
						break;
					case RtfElementType.NumberAttribute:
						RtfNumberElement num = (RtfNumberElement)reader.Element;
						switch (reader.Name)
						{
							case "shplid":
								this.Id = num.Number;
								break;
							default:
								RtfInnerDocument.RtfFormat(reader);
								break;
						}
						break;
					case RtfElementType.OrdinaryGroup:
						RtfGroupElement group = (RtfGroupElement)reader.Element;
						// Only a closing group below the entry depth ends the shape; nested groups
						// such as picprop close at greater depth and are passed over.
						if (((depth > reader.Depth) && group.Closed))
							return;
						break;
					case RtfElementType.NewLine:
						break;
					case RtfElementType.SpecificGroup:
						break;
					case RtfElementType.TextAttribute:
						break;
					default:
						RtfInnerDocument.RtfFormat(reader);
						break;
				}
			}
		}

		#endregion

		#region Writing

		/// <summary>
		/// Writes object to RTF format.
		/// </summary>
		/// <param name="writer">RTF writer.</param>
		internal override void Write(RtfWriter writer)
		{
			// Writes shppict with the shape picture and its properties, then nonshppict with the
			// same image, so readers without shape support still show it.
			writer.WriteStartSpecificGroup();
			writer.WriteName("shppict");
			writer.WriteStartGroup();
			writer.WriteName("pict");
			writer.WriteStartSpecificGroup();
			writer.WriteName("picprop");

			writer.WriteNumber("shplid", this.Id);
			this.Parameters.Write(writer);
			writer.WriteEndGroup();
			// The format is computed once so both copies are encoded the same way.
			var format = this.Picture.ImageFormat;
			this.Picture.WriteAttributes(writer, format);
			this.Picture.WriteData(writer, format);
			writer.WriteEndGroup();
			writer.WriteEndGroup();

			// The fallback group follows the ignorable shppict group, not inside it, as readers
			// that skip shppict must still reach it.
			writer.WriteStartGroup();
			writer.WriteName("nonshppict");
			writer.WriteStartGroup();
			writer.WriteName("pict");
			this.Picture.WriteAttributes(writer, format);
			this.Picture.WriteData(writer, format);
			writer.WriteEndGroup();
			writer.WriteEndGroup();
		}


		/// <summary>
		/// Reads object from XML format.
		/// </summary>
		/// <param name="reader">XML reader.</param>
		internal override void Read(System.Xml.XmlReader reader)
		{
		}

		/// <summary>
		/// Writes object to XML format.
		/// </summary>
		/// <param name="writer">XML writer.</param>
		internal override void Write(System.Xml.XmlWriter writer)
		{
		}
		#endregion Writing

		#region Public

		/// <summary>
		/// Indicates whether object has no real data.
		/// </summary>
		public override bool IsEmpty
		{
			get
			{
				return (this.Picture == null || this.Picture.IsEmpty);
			}
		}

		#endregion Public

		#region Common

		/// <summary>
		/// Return to the initial state.
		/// </summary>
		internal override void Reset()
		{
			base.Reset();

			this.ShapeType = ShapeType.PictureFrame;
			this.Picture = null;
		}

		/// <summary>
		/// Sets depended values before output.
		/// </summary>
		/// <param name="document">Document to write with.</param>
		internal override void BeforeWrite(C1RtfDocument document)
		{
			// The picture fixes its goal size before the shape's own preparation runs; Picture
			// must not be null here.
			this.Picture.BeforeWrite(document);
			base.BeforeWrite(document);
		}

		/// <summary>
		/// Gets the common parameters.
		/// </summary>
		internal override RtfParamCollection Parameters
		{
			get
			{
				RtfParamCollection res = base.Parameters;
				// fFilled is dropped each time the parameters are read, so a picture frame is
				// never written with a fill flag.
				res.Remove("fFilled");
				return res;
			}
			set
			{
				base.Parameters = value;
			}
		}

		#endregion Common
	}
}

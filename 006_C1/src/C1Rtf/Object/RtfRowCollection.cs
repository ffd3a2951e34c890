using System;
using System.Xml;

namespace C1.C1Rtf.Object
{
	/// <summary>
	/// Collection of <see cref="RtfRow"/>.
	/// </summary>
	internal class RtfRowCollection : RtfCollection
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RtfRowCollection"/> class.
		/// </summary>
		/// <param name="owner">The owner of collection.</param>
		internal RtfRowCollection(RtfTable owner)
			: base(owner)
		{
		}

		/// <summary>
		/// Reads object from RTF format.
		/// </summary>
		/// <param name="reader">RTF reader.</param>
		internal override void Read(RtfReader reader)
		{
			// Each pass reads one row starting at trowd; rows with no complete cells are dropped.
			while (reader.Name == "trowd")
			{
				RtfRow row = new RtfRow(this);
				row.Read(reader);
				if (row.CompleteCells > 0)
					this.Add(row);
				// Skips spaces, closing groups and row keywords that lie between rows, and stops
				// if input ends.
				do
				{
					if (!reader.Read())
						return;
				}
				while (reader.IsSpace || reader.IsClosedGroup || reader.Name == "row");
			}
			// The element that ended the table is pushed back for the caller.
			reader.Repeat();
		}

		/// <summary>
		/// Writes object to RTF format.
		/// </summary>
		/// <param name="writer">RTF writer.</param>
		internal override void Write(RtfWriter writer)
		{
			for (int i = 0; i < this.Count; i++)
			{
				this[i].Write(writer);
			}
		}

		/// <summary>
		/// Reads object from XML format.
		/// </summary>
		/// <param name="reader">XML reader.</param>
		internal override void Read(XmlReader reader)
		{
		}

		/// <summary>
		/// Writes object to XML format.
		/// </summary>
		/// <param name="writer">XML writer.</param>
		internal override void Write(XmlWriter writer)
		{
		}

		#region Public

		/// <summary>
		/// Gets or sets an <see cref="RtfRow"/> at a given indexer position.
		/// </summary>
		/// <value><strong>RtfRow</strong> at a given indexer position.</value>
		public RtfRow this[int index]
		{
			get { return ((RtfRow)base[index]); }
			set { base[index] = value; }
		}

		#endregion Public

		#region Common

		internal override RtfCollection Clone(RtfObject owner)
		{
			// Rows are copied into the target table's own collection, which is cleared first, so
			// the clone shares no rows with this one.
			RtfRowCollection res = ((RtfTable)owner).Rows;
			res.Clear();
			for (int i = 0; i < this.Count; i++)
			{
				var x = ((RtfRow)this[i].Clone());
				res.Add(x);
			}
			return res;
		}

		#endregion Common

		internal override bool OnValidate(RtfObject obj)
		{
			// Only RtfRow objects may be added, and anything else throws.
			if(! (obj is RtfRow))
				throw new ArgumentException("Need real RTF row object.");
			return base.OnValidate(obj);
		}
	}
}

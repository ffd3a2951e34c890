/*
 * Lays out, splits and draws one piece of a table. The piece keeps parallel arrays of the table
 * row and column ordinals it shows, with their resolved sizes, plus one grid line width per
 * direction. ResolveChildrenLayout resolves line widths, then vector sizes through ResolveVectors,
 * then builds header and footer titles, drops titles that must not appear, and places each cell
 * child. Splitting finds a legal cut with InternalFindSplitPosContent and CheckSplitPos, then
 * InternalSplitContent and Split divide the arrays and clone title cells into both pieces. Drawing
 * builds a RenderInfo, fills backgrounds, draws cells, then draws grid lines.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;

using C1.FenleVel.Util;
using C1.FenleVel.Serialization;
namespace C1.FenleVel
{
	/// <summary>
	/// Класс, описювает фрагмент сгенерированного
	/// текста, который соответствует таблице в
	/// отчете. Таблица может быть разделена на
	/// несколько таких фрагментоа.
	/// </summary>
	/// <remarks>
    /// <para>Последовательность работы с RenderTableFragment-ом</para>
	///
	/// <para>Для создания RenderTableFragment сначала нужно создать RenderTable, для чего нам
    /// понадобятся :</para>
	///
	/// <para>– список TableCell (TableCellCollection), который отвечает за
    /// отображение непосредственно таблицы: то есть заполнение ее
    /// данными, стилями их отображения и т.д.</para>
    /// 
    /// <para>– Также нам понадобятся Cols – TableColCollection (объекты этого типа
    /// отвечают за параметры колонок: начальный размер, стелиь шрифта и
    /// т.д.) и Rows – TableRowCollection(аналогично колонкам, но для строк).</para>
    /// 
    /// <para>– ColGroups – TableVectorGroupCollection (коллекция групп колонок) </para>
    /// 
    /// <para>– RowGroups – TableVectorGroupCollection (коллекция групп
    /// строк).</para>
    /// 
    /// <para>Объект TableVectorGroup определет очередной диапазон (группу)
    /// ячеек в таблице, которому назначается некоторый единый стиль.</para>
	///
	/// <para> В свойства RenderTable записываются ссылки на коллекции этих
    /// объектов, описывающие таблицу.</para>
    /// 
    /// <para>В результате вызова BreakToFragments метода у полученного объекта
    /// RenderTable производится генерация RenderTableFragment фрагментов из этой таблицы.</para>
    /// 
    /// <para>На этом этапе таблица преобразовывается в набор локальных RenderTableFragment фрагментов
    /// таблицы. Эти фрагменты содержат то же самое содержимое, что и таблица, но теперь логическая
    /// структура отчета позволяет построчное исполнение таких фрагментов и генерацию результата их
    /// выполнения.</para>
	///
	/// </remarks>
	public class RenderTableFragment : RenderFragment, IC1SerializableObject
	{
		/// <summary>
		/// Bit values read and written through the base GetFlag and SetFlag by the SplitBy... and
		/// ...HasRepeatedGridLines properties near the end of the class. Each constant is a
		/// distinct power of two, so all eight flags can be set independently of each other and of
		/// any other bits in the same set.
		/// </summary>
		internal const int c_flgSplitByTopRow = 32;
		internal const int c_flgSplitByBottomRow = 64;
		internal const int c_flgSplitByLeftCol = 128;
		internal const int c_flgSplitByRightCol = 256;
		/// <summary>
		/// The four repeated-grid-line bits pair with the four SplitBy bits above: SetChildSize,
		/// SetChildDimensions and CorrectVectorSize treat a split edge that has this bit set like
		/// an unsplit edge, reserving a full grid line there.
		/// </summary>
		internal const int c_flgTopRowHasRepeatedGridLines = 512;
		internal const int c_flgBottomRowHasRepeatedGridLines = 1024;
		internal const int c_flgLeftColHasRepeatedGridLines = 2048;
		internal const int c_flgRightColHasRepeatedGridLines = 4096;

		// Оrdinals of columns and rows.
		[XmlElement("Cols")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		private int[] _colsOrdinals;
		/// <summary>
		/// Row ordinals shown by this piece in display order. Index i here matches _rowsSizes[i];
		/// the cut, split and zero-removal code always resizes both arrays together, and
		/// IndexesOfNumbersRange relies on a cell's ordinals forming one contiguous run in this
		/// array.
		/// </summary>
		[XmlElement("Rows")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		private int[] _rowsOrdinals;
		
		// Sizes of columns and rows.
		[XmlElement("RowsSizes")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		private double[] _rowsSizes;
		/// <summary>
		/// Column sizes parallel to _colsOrdinals. Sizes carry grid line space: SetChildSize and
		/// SetChildDimensions subtract a full line at an unsplit outer edge and half a line at each
		/// inner boundary, so adding up sizes gives the piece's content extent including lines.
		/// </summary>
		[XmlElement("ColsSizes")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		private double[] _colsSizes;

		/// <summary>
		/// The widest top, bottom or horz line found by ResolveWidestGridLines over every style of
		/// the table; it is the allowance used at every row boundary. _vertGridLineWidth below is
		/// the same for left, right and vert lines and is used at every column boundary.
		/// </summary>
		[XmlAttribute("HorzGridLineWidth")]
		private double _horzGridLineWidth;
		[XmlAttribute("VertGridLineWidth")]
		private double _vertGridLineWidth;

		internal RenderTableFragment() : base() { }

		internal RenderTableFragment(RenderObject ro) : base(ro) { }

		/// <summary>
		/// Grows the first vector when this piece starts at a split and a child starting in that
		/// first row or column is larger than the room the vector leaves after grid lines.
		/// gridLineSize counts a full line at the near end when the split edge repeats lines; with
		/// a single vector it adds a full line at the far end unless that end is a split without
		/// repeated lines, otherwise half a line for the inner boundary. Example, width 1, repeated
		/// near lines, two vectors: gridLineSize is 1.5; sizes[0]=20 and a child of 25 make
		/// sizes[0] 26.5 and the dimension grow by 6.5.
		/// </summary>
		private void CorrectVectorSize(TableResolvedInfo ri, RefDim dim, int[] ordinals, double[] sizes, bool isSplitMin, bool isSplitMax, bool hasRepeatedGridLinesMin,
			bool hasRepeatedGridLinesMax, double gridLineWidth)
		{
			// Nothing is corrected unless the piece begins at a split on the min side.
			if (!isSplitMin) return;
			double maxSize = 0.0;
			if(dim == RefDim.Height)
			{
				// Only children whose cell starts exactly on the first row of this piece are
				// measured; a cell spanning in from an earlier row is not counted.
				foreach(RenderFragment rf in Children)
				{
					TableCell cell = rf.RenderObject.TableCellInt;
					if(cell.Row == ordinals[0])
					{
						if(FC.G(rf.Bounds.Height, maxSize))
							maxSize = rf.Bounds.Height;
					}
				}
			}
			else
			{
				foreach(RenderFragment rf in Children)
				{
					TableCell cell = rf.RenderObject.TableCellInt;
					if (cell.Col == ordinals[0])
					{
						if (FC.G(rf.Bounds.Width, maxSize))
							maxSize = rf.Bounds.Width;
					}
				}
			}
			// Grid share of the first vector: near-edge line if repeated, then either the far-edge
			// line of a lone vector or the half line of the inner boundary.
			double gridLineSize = 0.0;
			if (hasRepeatedGridLinesMin) gridLineSize += gridLineWidth;
			if (ordinals.Length == 1)
			{
				if (!isSplitMax || hasRepeatedGridLinesMax) gridLineSize += gridLineWidth;
			}
			else
				gridLineSize += gridLineWidth / 2;
			if (FC.L(sizes[0] - gridLineSize, maxSize))
			{
				// The resolved table dimension moves by the same amount as sizes[0], so it stays
				// in step with the vector sizes.
				ri.SetDim(dim, ri.GetDim(dim) + maxSize + gridLineSize - sizes[0]);
				sizes[0] = maxSize + gridLineSize;
			}
		}

		/// <summary>
		/// The vector's own stretch setting wins; only Default defers to the table's setting, where
		/// AllVectors stretches every eligible vector and LastVectorOnPage only the last body
		/// vector. Any other table value falls through to false.
		/// </summary>
		private bool IsVectorShouldBeStretched(bool isLastOnPage, StretchVectorEnum stretchVector, StretchTableEnum stretchTable)
		{
			switch (stretchVector)
			{
				case StretchVectorEnum.No:
					return false;
				case StretchVectorEnum.Yes:
					return true;
				case StretchVectorEnum.IfLastOnPage:
					return isLastOnPage;
				case StretchVectorEnum.Default:
					switch (stretchTable)
					{
						case StretchTableEnum.AllVectors:
							return true;
						case StretchTableEnum.LastVectorOnPage:
							return isLastOnPage;
					}
					
					break;
			}
			return false;
		}

		/// <summary>
		/// Builds the list of vectors to stretch so the table fills availableSize, or returns null
		/// when none qualify. Header, footer and split-edge vectors are skipped; each chosen vector
		/// records its size minus its grid share, and the spare space is shared out in proportion
		/// to those sizes, the last chosen vector taking whatever remains so the increments add up
		/// exactly. IsReresolvingNeeded stores the result in the resolved info, and PrepareVectors
		/// applies it on the next layout.
		/// </summary>
		private TableResolvedInfo.StretchedVectorCollection BuildStretchedVectors(TableVectorCollection vectors, int[] ordinals, double[] sizes,
			double availableSize, double innerSize, bool isSplitMin, bool isSplitMax, StretchTableEnum tableStretch, double gridLineWidth,
			int[] header, int[] footer)
		{
			// lastVector is the index just before the footer's first vector, or the last index
			// when there is no footer; it decides which vector counts as last on the page for
			// IfLastOnPage and LastVectorOnPage.
			int lastVector = (footer == null) ? ordinals.Length - 1 : IndexOfNumber(ordinals, footer[0]) - 1;
			TableResolvedInfo.StretchedVectorCollection svc = null;
			double aspectSum = 0.0;
			for (int i = 0; i < ordinals.Length; i++)
			{
				// Headers and footers always have real size, they shouldn't be stretched.
				if ((header != null) && (IndexOfNumber(header, ordinals[i]) != -1))
					continue;
				if ((footer != null) && (IndexOfNumber(footer, ordinals[i]) != -1))
					continue;
				// A vector cut by a split at either end of this piece keeps its size.
				if (((i == 0) && isSplitMin) || ((i == ordinals.Length - 1) && isSplitMax))
					continue;

				bool stretchIt = IsVectorShouldBeStretched(i == lastVector, vectors.GetVectorStretch(ordinals[i]), tableStretch);
				if (stretchIt)
				{
					if (svc == null)
						svc = new TableResolvedInfo.StretchedVectorCollection();
					// NormalSize drops the vector's grid share: one full line, plus another half
					// at either outer end. Example with width 1: an inner vector of 11 gives 10,
					// and a first vector of 11.5 gives 10.
					double vectorSize = sizes[i] - gridLineWidth;
					if (i == 0)
						vectorSize -= gridLineWidth / 2;
					if (i == ordinals.Length - 1)
						vectorSize -= gridLineWidth / 2;

					svc.Add(new TableResolvedInfo.StretchedVector(ordinals[i], vectorSize));
					aspectSum += vectorSize;
				}
			}
			if (svc == null)
				return svc;

			// The same grid deductions are applied to both totals, so they cancel and newInnerSize
			// equals availableSize minus innerSize, the free space to distribute.
			double vectorsRealSizeSum = innerSize - gridLineWidth * ordinals.Length;
			availableSize -= gridLineWidth * ordinals.Length;

			if (!isSplitMin)
			{
				vectorsRealSizeSum -= gridLineWidth / 2;
				availableSize -= gridLineWidth / 2;
			}
			if (!isSplitMax)
			{
				vectorsRealSizeSum -= gridLineWidth / 2;
				availableSize -= gridLineWidth / 2;
			}
			//расчет идеального соотношения между новыми размерами столбцов и строк
			double newInnerSize = availableSize - vectorsRealSizeSum;
			//Расчет суммарного размера, который нужно добавить к размерам ячеек
			double innerSum = 0.0;
			//Растягивание ячеек
			for (int i = 0; i < svc.Count - 1; i++)
			{
				// Each vector takes newInnerSize times NormalSize / aspectSum. Example: free space
				// 30, normal sizes 10 and 20: the first grows by 10 to 20, and the last takes 30 -
				// 10 = 20 to reach 40.
				double increment = newInnerSize * svc[i].NormalSize / aspectSum;
				svc[i].StretchedSize = svc[i].NormalSize + increment;
				innerSum += increment;
			}
			svc[svc.Count - 1].StretchedSize = svc[svc.Count - 1].NormalSize + (newInnerSize - innerSum);

			return svc;
		}

		/// <summary>
		/// Drops the column header and column footer rows from this piece unless the same group
		/// also serves as the page header or footer. Their ordinals and sizes are cut from the row
		/// arrays, heightFragment shrinks by each title's Size, and their child fragments are
		/// detached and collected in removedChildFragments so ResolveChildrenLayout can still lay
		/// them out. When a removed title sat at the piece edge, the new edge row gains half a grid
		/// line so it carries a full outer line plus half an inner line, as edge vectors do.
		/// </summary>
		private void RemoveColumnHeaderFooter(ref double heightFragment, ArrayList removedChildFragments)
		{
			TableResolvedInfo ri = RenderObject.ResolvedInfo;
			if (ri.HorzColumnHeader != null)
			{
				if ((ri.HorzPageHeader == null) || (ri.HorzColumnHeader.Group != ri.HorzPageHeader.Group))
				{
					// The cut starts at the index of the title's first ordinal and spans all its
					// ordinals, so the title's ordinals must form one run in _rowsOrdinals.
					int index = IndexOfNumber(_rowsOrdinals, ri.HorzColumnHeader.Ordinals[0]);
					_rowsOrdinals = Utils.CutArray(_rowsOrdinals, index, ri.HorzColumnHeader.Ordinals.Length);
					_rowsSizes = Utils.CutArray(_rowsSizes, index, ri.HorzColumnHeader.Ordinals.Length);
					heightFragment -= ri.HorzColumnHeader.Size;
				}
			}
			if (ri.HorzColumnFooter != null)
			{
				if ((ri.HorzPageFooter == null) || (ri.HorzColumnFooter.Group != ri.HorzPageFooter.Group))
				{
					int index = IndexOfNumber(_rowsOrdinals, ri.HorzColumnFooter.Ordinals[0]);
					_rowsOrdinals = Utils.CutArray(_rowsOrdinals, index, ri.HorzColumnFooter.Ordinals.Length);
					_rowsSizes = Utils.CutArray(_rowsSizes, index, ri.HorzColumnFooter.Ordinals.Length);
					heightFragment -= ri.HorzColumnFooter.Size;
				}
			}
			// Child removal is done after both cuts; the Contains check keeps each fragment listed
			// once in removedChildFragments.
			if (HasChildren)
			{
				if (ri.HorzColumnHeader != null && ri.HorzColumnHeader.Objects != null)
				{
					if ((ri.HorzPageHeader == null) || (ri.HorzColumnHeader.Group != ri.HorzPageHeader.Group))
					foreach (RenderFragment rf in ri.HorzColumnHeader.Objects)
					{
						Children.Remove(rf);
						if (!removedChildFragments.Contains(rf))
							removedChildFragments.Add(rf);
					}
				}
				if (ri.HorzColumnFooter != null && ri.HorzColumnFooter.Objects != null)
				{
					if ((ri.HorzPageFooter == null) || (ri.HorzColumnFooter.Group != ri.HorzPageFooter.Group))
					foreach (RenderFragment rf in ri.HorzColumnFooter.Objects)
					{
						Children.Remove(rf);
						if (!removedChildFragments.Contains(rf))
							removedChildFragments.Add(rf);
					}
				}
			}
			// The edge correction runs after the cuts, so _rowsSizes[0] and the last entry are now
			// the rows that bordered the removed titles.
			if (ri.HorzColumnHeader != null)
			{
				if ((ri.HorzPageHeader == null) || (ri.HorzColumnHeader.Group != ri.HorzPageHeader.Group))
				{
					if (ri.HorzColumnHeader.IsAtEdge)
						_rowsSizes[0] += _horzGridLineWidth / 2;
				}
			}
			if (ri.HorzColumnFooter != null)
			{
				if ((ri.HorzPageFooter == null) || (ri.HorzColumnFooter.Group != ri.HorzPageFooter.Group))
				{
					if (ri.HorzColumnFooter.IsAtEdge)
						_rowsSizes[_rowsSizes.Length - 1] += _horzGridLineWidth / 2;
				}
			}
		}

		/// <summary>
		/// Same removal as for column titles, for one page header on either axis; the arrays and
		/// size come in by ref, so one method serves rows and columns. ResolveChildrenLayout calls
		/// it when RenderObject.HasFragments is false and the header-on-first-page setting is off.
		/// </summary>
		private void RemovePageHeader(TitleResolvedInfo header, double gridLineWidth, ref int[] ordinals, ref double[] sizes, ref double sizeFragment,
			ArrayList removedChildFragments)
		{
			TableResolvedInfo ri = RenderObject.ResolvedInfo;
			int index = IndexOfNumber(ordinals, header.Ordinals[0]);
			ordinals = Utils.CutArray(ordinals, index, header.Ordinals.Length);
			sizes = Utils.CutArray(sizes, index, header.Ordinals.Length);
			if (HasChildren && header != null && header.Objects != null)
			foreach (RenderFragment rf in header.Objects)
			{
				Children.Remove(rf);
				if (!removedChildFragments.Contains(rf))
					removedChildFragments.Add(rf);
			}
			sizeFragment -= header.Size;
			// An edge header's Size already excluded half a line, and the new first vector gains
			// that half, so it is sized like an edge vector.
			if (header.IsAtEdge) sizes[0] += gridLineWidth / 2;
		}

		/// <summary>
		/// Mirror of RemovePageHeader for a footer; ResolveChildrenLayout calls it when the
		/// footer-on-last-page setting is off, and an edge footer's half line goes to the new last
		/// vector.
		/// </summary>
		private void RemovePageFooter(TitleResolvedInfo footer, double gridLineWidth, ref int[] ordinals, ref double[] sizes, ref double sizeFragment, 
			ArrayList removedChildFragments)
		{
			TableResolvedInfo ri = RenderObject.ResolvedInfo;
			int index = IndexOfNumber(ordinals, footer.Ordinals[0]);
			ordinals = Utils.CutArray(ordinals, index, footer.Ordinals.Length);
			sizes = Utils.CutArray(sizes, index, footer.Ordinals.Length);
			if (HasChildren && footer != null && footer.Objects != null)
			foreach (RenderFragment rf in footer.Objects)
			{
				Children.Remove(rf);
				if (!removedChildFragments.Contains(rf))
					removedChildFragments.Add(rf);
			}
			sizeFragment -= footer.Size;
			if (footer.IsAtEdge) sizes[sizes.Length - 1] += gridLineWidth / 2;
		}

		/// <summary>
		/// Describes how a header or footer group appears in this piece: which of its ordinals are
		/// present, their sizes, its total Size and the children lying wholly inside it. Returns
		/// null when the group is null or has no ordinal here. IsAtEdge is true for a header
		/// starting at index 0 or a footer ending at the last index, and such a title's Size is
		/// reduced by half a grid line. Example, width 1: an edge header with sizes 11.5 and 11
		/// gets Size 22.
		/// </summary>
		private TitleResolvedInfo BuildTitleResolvedInfo(TableVectorGroup group, bool isHeader, bool isVert)
		{
			if (group == null)
				return null;
			int[] ordinals;
			double[] sizes;
			double gridLineWidth;
			if (isVert)
			{
				ordinals = _colsOrdinals;
				sizes = _colsSizes;
				gridLineWidth = _vertGridLineWidth;
			}
			else
			{
				ordinals = _rowsOrdinals;
				sizes = _rowsSizes;
				gridLineWidth = _horzGridLineWidth;
			}

			int indexFirst, indexLast;
			IndexesOfNumbersRange(ordinals, group.Position, group.LastPosition, out indexFirst, out indexLast);
			if (indexFirst == -1 || indexLast == -1)
				return null;
			TitleResolvedInfo tri = new TitleResolvedInfo();
			tri.IsAtEdge = isHeader ? indexFirst == 0 : indexLast == ordinals.Length - 1;
			tri.Group = group;
			tri.Size = tri.IsAtEdge ? - gridLineWidth / 2 : 0.0;
			// Ordinals of the group that are absent from this piece are skipped, so Ordinals and
			// Sizes may be shorter than the group.
			List<int> ords = new List<int>(group.Count);
			List<double> ss = new List<double>(group.Count);
			for (int i = group.Position; i <= group.LastPosition; i++)
			{
				int ind = IndexOfNumber(ordinals, i);
				if (ind == -1)
					continue;
				
				ords.Add(i);
				ss.Add(sizes[ind]);
				tri.Size += sizes[ind];
			}
			tri.Ordinals = ords.ToArray();
			tri.Sizes = ss.ToArray();
			tri.Objects = new ArrayList();
			// Only children whose whole cell span lies inside the group are attached; a cell
			// reaching beyond it is left out.
			if (HasChildren)
			{
				foreach (RenderFragment rf in Children)
				{
					TableCell cell = rf.RenderObject.TableCellInt;
					if (isVert)
					{
						if (cell.Col >= group.Position && cell.LastCol <= group.LastPosition)
							tri.Objects.Add(rf);
					}
					else
					{
						if (cell.Row >= group.Position && cell.LastRow <= group.LastPosition)
							tri.Objects.Add(rf);
					}
				}
			}
			return tri;
		}

		/// <summary>
		/// Raises the two running maxima with the widths of whichever of the style's six lines are
		/// set, each converted by Document.GetLengthAbsValue; left, vert and right feed the
		/// vertical width, and top, bottom and horz the horizontal one.
		/// </summary>
		private void ResolveWidestGridLinesCheckStyle(Style style, bool checkBorders, ref double vertGridLineWidth, ref double horzGridLineWidth)
		{
			LineDef leftBorderLine, topBorderLine, rightBorderLine, bottomBorderLine, vertInsideLine, horzInsideLine;
			GetGridLines(style, checkBorders, out leftBorderLine, out topBorderLine,
				out rightBorderLine, out bottomBorderLine, out vertInsideLine, out horzInsideLine);
			if (leftBorderLine != null)
			{
				vertGridLineWidth = Math.Max(vertGridLineWidth, Document.GetLengthAbsValue((LengthAbs)leftBorderLine.Width.AsUnit, style, this));
			}
			if (vertInsideLine != null)
			{
				vertGridLineWidth = Math.Max(vertGridLineWidth, Document.GetLengthAbsValue((LengthAbs)vertInsideLine.Width.AsUnit, style, this));
			}
			if (rightBorderLine != null)
			{
				vertGridLineWidth = Math.Max(vertGridLineWidth, Document.GetLengthAbsValue((LengthAbs)rightBorderLine.Width.AsUnit, style, this));
			}
			if (topBorderLine != null)
			{
				horzGridLineWidth = Math.Max(horzGridLineWidth, Document.GetLengthAbsValue((LengthAbs)topBorderLine.Width.AsUnit, style, this));
			}
			if (bottomBorderLine != null)
			{
				horzGridLineWidth = Math.Max(horzGridLineWidth, Document.GetLengthAbsValue((LengthAbs)bottomBorderLine.Width.AsUnit, style, this));
			}
			if (horzInsideLine != null)
			{
				horzGridLineWidth = Math.Max(horzGridLineWidth, Document.GetLengthAbsValue((LengthAbs)horzInsideLine.Width.AsUnit, style, this));
			}
		}

		/// <summary>
		/// Maps each group to the index range its ordinals occupy in this piece; groups with no
		/// ordinal present are dropped. FirstIndex and LastIndex are positions in the ordinals
		/// array, not table ordinals.
		/// </summary>
		private ArrayList BuildVectorGroupsList(int[] ordinals, TableVectorGroupCollection groups)
		{
			ArrayList grList = new ArrayList();
			foreach (TableVectorGroup gr in groups)
			{
				int indexFirst, indexLast;
				IndexesOfNumbersRange(ordinals, gr.Position, gr.LastPosition, out indexFirst, out indexLast);
                if (indexFirst != -1)
                    grList.Add(new GroupInfo(gr, indexFirst, indexLast));
			}
			return grList;
		}

		/// <summary>
		/// Lists forced break positions along one axis: for each vector whose page break behavior
		/// is MustBreak, the running offset before it is added, except at the first vector and at
		/// the vector right after the page header group. Offsets are sums of preceding sizes.
		/// Example: sizes 10, 20, 30 with MustBreak on the third vector adds 30.
		/// </summary>
		private void GetSplits(int[] ordinals, double[] sizes, TableVectorCollection vectors, List<double> splits, double gridLineWidth)
		{
			bool ph = false, pf = false;
			int firstsphFirstIndex = -1, firstsphLastIndex = -1, firstsphFIndex = -1, firstsphLFIndex = -1;
			// The group scan stops once both a page header and a page footer group have been seen,
			// so only the first page header found sets firstsphLastIndex.
			foreach (TableVectorGroup gr in vectors.Groups)
			{
				if (gr.PageHeader)
				{
					IndexesOfNumbersRange(ordinals, gr.Position, gr.LastPosition, out firstsphFirstIndex, out firstsphLastIndex);
					ph = true;
				}
				if (gr.PageFooter)
				{
					IndexesOfNumbersRange(ordinals, gr.Position, gr.LastPosition, out firstsphFIndex, out firstsphLFIndex);
					pf = true;
				}
				if (ph && pf) break;
			}
			double pos = 0;
			PageBreakBehaviorEnum br;
			for (int i = 0; i < ordinals.Length; i++)
			{
				br = vectors.GetVectorPageBreakBehavior(ordinals[i]);
				if (br == PageBreakBehaviorEnum.MustBreak && i > 0 && i != firstsphLastIndex + 1)
					splits.Add(pos);
				pos += sizes[i];
			}
		}

		/// <summary>
		/// Linear search returning the first index holding number, or -1.
		/// </summary>
		private static int IndexOfNumber(int[] numbers, int number)
		{
			for (int i = 0; i < numbers.Length; i++)
			{
				if (numbers[i] == number)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Tries ordinals firstNumber to lastNumber in turn and returns the array index of the
		/// first one present, so a range whose leading ordinals were removed still resolves.
		/// Example: numbers {3, 5, 6} and range 4..6 give index 1.
		/// </summary>
		private int FirstIndexOfNumbersRange(int[] numbers, int firstNumber, int lastNumber)
		{
			for (int i = firstNumber; i <= lastNumber; i++)
			{
				int r = IndexOfNumber(numbers, i);
				if (r != -1)
					return r;
			}
			return -1;
		}

		/// <summary>
		/// From the first present index, lastIndex advances while entries stay inside the range and
		/// then steps back one, giving the inclusive run that begins at firstIndex; both come back
		/// -1 when nothing is present. Example: {3, 5, 6, 9} with range 4..7 gives 1 and 2.
		/// </summary>
		private void IndexesOfNumbersRange(int[] numbers, int firstNumber, int lastNumber, out int firstIndex, out int lastIndex)
		{
			firstIndex = FirstIndexOfNumbersRange(numbers, firstNumber, lastNumber);
			lastIndex = firstIndex;
			if (firstIndex == -1)
				return;
			while ((lastIndex < numbers.Length) && (numbers[lastIndex] >= firstNumber) && (numbers[lastIndex] <= lastNumber))
				lastIndex++;
			lastIndex--;
		}

		/// <summary>
		/// Converts a rectangle in table ordinals (X is the column, Y the row, width and height
		/// counted in vectors) into inclusive index ranges in this piece.
		/// </summary>
		private void IndexesOfRectangle(Rectangle rect, out int leftIndex, out int topIndex, out int rightIndex, out int bottomIndex)
		{
			IndexesOfNumbersRange(_colsOrdinals, rect.Left, rect.Width + rect.Left - 1, out leftIndex, out rightIndex);
			IndexesOfNumbersRange(_rowsOrdinals, rect.Top, rect.Top + rect.Height - 1, out topIndex, out bottomIndex);
		}

		/// <summary>
		/// A vector missing from the collection, or set to Default sizing, takes the collection's
		/// default sizing mode.
		/// </summary>
		private VectorInfo[] BuildVectorInfoArray(TableVectorCollection vectors, int[] ordinals)
		{
			VectorInfo[] info = new VectorInfo[ordinals.Length];
			for (int i = 0; i < ordinals.Length; i++)
			{
				info[i].Ordinal = ordinals[i];
				info[i].Vector = vectors.FindVector(ordinals[i]);
				info[i].SizingMode = (info[i].Vector == null || info[i].Vector.SizingMode == TableSizingModeEnum.Default) ?
					vectors.GetDefaultSizingMode() : info[i].Vector.SizingMode;
			}
			return info;
		}
		/// <summary>
		/// True when a split at vectorIndex with offset splitPosWithinVector lies inside the range:
		/// past the start of rangeStart and up to rangeEnd. A split exactly at the start of
		/// rangeStart, the FC.EQ zero case, is before the range and does not count.
		/// </summary>
		private bool IsInRange(int vectorIndex, double splitPosWithinVector, int rangeStart, int rangeEnd)
		{
			return (((vectorIndex > rangeStart) || (vectorIndex == rangeStart && !FC.EQ(splitPosWithinVector, 0))) && (vectorIndex <= rangeEnd));
		}
		/// <summary>
		/// Moves a candidate split back until it is legal, or returns false. Via checkVectorAgain,
		/// a split on a boundary stands if that vector may break and the footer fits, else it steps
		/// into the previous vector; a split in an unsplittable vector or its leading grid margin
		/// moves to the vector start, and one in the trailing margin to just before it; room for a
		/// repeated footer or line is reserved. checkGroups then applies group CanSplit,
		/// MinVectorsAfter and MinVectorsBefore, rescanning after each move. A hard break never
		/// moves: any needed move returns false.
		/// </summary>
		private bool CheckSplitPos(TableSplitParams p, int[] ordinals, double[] sizes, double[] coords, TableVectorCollection vectors, TableVectorGroupCollection groups,
			bool isEdgeMin, bool isEdgeMax, bool isSplitMin, bool isSplitMax, double gridLineWidth, double halfGridLineWidth,
			int headerStartIndex, int headerEndIndex, ArrayList groupsInfo, double availableSpaceAfterSplit)
		{
			// initialVectorIndex keeps the first vector tried, used at the end to push the split
			// forward when no body vector would be placed.
			int initialVectorIndex = p.SplitVectorIndex;
			if (p.Header == null)
			{
				headerStartIndex = -1;
				headerEndIndex = -1;
			}
			// footerStartIndex defaults to the vector count, so the tests below treat a missing
			// footer as one starting after the last vector.
			int footerStartIndex = (p.Footer == null) ? ordinals.Length : IndexOfNumber(ordinals, p.Footer.Ordinals[0]);
			if (footerStartIndex == -1) footerStartIndex = ordinals.Length;

checkVectorAgain:
			// Calculating split position within vector.
			p.SplitPosWithinVector = p.ContentRealSplitPos - coords[p.SplitVectorIndex];

			// Boundary split. Index 0 cannot be broken before. Otherwise, if the vector allows
			// breaking and the room after the split holds the footer plus half a line, the split
			// stands and only group rules are checked; else the position moves back half a line
			// plus Document.MinResolvedUnit, before this vector's start, and the check repeats on
			// the previous vector.
			if (FC.EQ(p.SplitPosWithinVector, 0))
			{
				if (p.SplitVectorIndex == 0)
					return false;

				PageBreakBehaviorEnum br = vectors.GetVectorPageBreakBehavior(ordinals[p.SplitVectorIndex]);
				if (br != PageBreakBehaviorEnum.NoBreak)
				{
					// availableSpaceAfterSplit is the room past the split; for a soft break the
					// first call passes zero, and it grows only as the split moves back.
					if (FC.GEQ(availableSpaceAfterSplit, p.FooterSize + halfGridLineWidth))
					{
						// With a footer, children are cut half a line earlier; ReprintFooterSize
						// records the footer plus half a line in the params.
						if (FC.G(p.FooterSize, 0.0))
							p.ChildrenSplitPosOffset = -halfGridLineWidth;
						else
							p.ChildrenSplitPosOffset = 0.0;
						p.ReprintFooterSize = p.FooterSize + halfGridLineWidth;
						goto checkGroups;
					}
					else
					{
						if (p.SplitPos.HardBreak)
							return false;
					}
				}
				availableSpaceAfterSplit += (halfGridLineWidth + Document.MinResolvedUnit);
				p.ContentRealSplitPos -= (halfGridLineWidth + Document.MinResolvedUnit);
				p.SplitVectorIndex--;
				goto checkVectorAgain;
			}
			// Calculate grid line width for given split position
			double vectorStartOffset = (p.SplitVectorIndex == 0) ? gridLineWidth : halfGridLineWidth;
			double vectorEndOffset = (p.SplitVectorIndex == ordinals.Length - 1) ? sizes[p.SplitVectorIndex] - gridLineWidth : sizes[p.SplitVectorIndex] - halfGridLineWidth;

			// Moving the split to the vector start turns it into a boundary case on the next pass.
			if (!vectors.GetVectorCanSplit(ordinals[p.SplitVectorIndex]) || FC.LEQ(p.SplitPosWithinVector, vectorStartOffset))
			{
				if (p.SplitPos.HardBreak)
					return false;
				// availableSpaceAfterSplit grows by exactly the distance the split moves back, so
				// split position plus free room stays constant through every move.
				availableSpaceAfterSplit += p.ContentRealSplitPos - coords[p.SplitVectorIndex];
				p.ContentRealSplitPos -= p.ContentRealSplitPos - coords[p.SplitVectorIndex];
				goto checkVectorAgain;
			}
			if (FC.GEQ(p.SplitPosWithinVector, vectorEndOffset))
			{
				if (p.SplitPos.HardBreak)
					return false;
				// The split lands Document.MinResolvedUnit before the trailing margin, so the next
				// pass still sees a split inside this vector.
				availableSpaceAfterSplit += p.ContentRealSplitPos - (coords[p.SplitVectorIndex] + vectorEndOffset - Document.MinResolvedUnit);
				p.ContentRealSplitPos -= p.ContentRealSplitPos - (coords[p.SplitVectorIndex] + vectorEndOffset - Document.MinResolvedUnit);
				goto checkVectorAgain;
			}

            // Without a footer, the cut row or column may need a repeated grid line on the new
            // edge: ResolvedInfo reports whether that vector holds cells repeating lines, and if
            // so one line width is reserved. With a footer, the footer plus a full line is
            // reserved and no repeated line is flagged.
            if (p.Footer == null)
            {
                if (p.SplitVert)
                {
                    p.RowHasRepeatedGridLines = RenderObject.ResolvedInfo.RowContainsCellsWithRepeatedGridLines(RenderObject.RepeatGridLinesVert, ordinals[p.SplitVectorIndex]);
                    if (p.RowHasRepeatedGridLines)
                        p.ReprintFooterSize = gridLineWidth;
                }
                else
                {
                    p.ColHasRepeatedGridLines = RenderObject.ResolvedInfo.ColContainsCellsWithRepeatedGridLines(RenderObject.RepeatGridLinesHorz, ordinals[p.SplitVectorIndex]);
                    if (p.ColHasRepeatedGridLines)
                        p.ReprintFooterSize = gridLineWidth;
                }
            }
            else
            {
                if(p.SplitVert)
                    p.RowHasRepeatedGridLines = false;
                else
                    p.ColHasRepeatedGridLines = false;
                p.ReprintFooterSize = p.FooterSize + gridLineWidth;
            }

			// If the reserved room does not fit after the split, the split moves back by that
			// amount; when that would enter the leading margin it jumps to the vector start
			// instead and all checks rerun.
			if (FC.L(availableSpaceAfterSplit, p.ReprintFooterSize)) //footer won't fully fit
			{
				if (FC.L(p.SplitPosWithinVector - p.ReprintFooterSize, vectorStartOffset))
				{
					availableSpaceAfterSplit += p.ContentRealSplitPos - coords[p.SplitVectorIndex];
					p.ContentRealSplitPos -= p.ContentRealSplitPos - coords[p.SplitVectorIndex];
					goto checkVectorAgain;
				}
				else
				{
					p.ContentRealSplitPos -= p.ReprintFooterSize;
					p.SplitPosWithinVector -= p.ReprintFooterSize;
				}
			}

checkGroups:
			if (p.SplitVectorIndex < 0)
				return false;

			// Group rules. Setting k to -1 restarts the scan from the first group after any move,
			// so a move forced by one group is rechecked against all others.
			int k = 0;
			for (; k < groupsInfo.Count; k++)
			{
				GroupInfo grInfo = (GroupInfo)groupsInfo[k];

				// A group that cannot split pulls any split inside it to the start of its first
				// vector.
				if (!grInfo.Group.CanSplit && IsInRange(p.SplitVectorIndex, p.SplitPosWithinVector, grInfo.FirstIndex, grInfo.LastIndex))
				{
					if (p.SplitPos.HardBreak)
						return false;
					p.SplitVectorIndex = grInfo.FirstIndex;
					p.ContentRealSplitPos = coords[p.SplitVectorIndex];
					p.SplitPosWithinVector = 0.0;
					k = -1;
					continue;
				}
				// MinVectorsAfter: a split within the vectors that must follow the group moves to
				// the group's start. Example: group at indexes 2..4 with MinVectorsAfter 2 gives
				// AfterIndex 6; a split anywhere in index 5, or at the start of index 6, moves to
				// the start of index 2.
				if ((grInfo.Group.MinVectorsAfter > 0) &&
                    p.SplitVectorIndex > grInfo.LastIndex && p.SplitVectorIndex <= grInfo.AfterIndex &&
					(FC.EQ(p.SplitPosWithinVector, 0) || p.SplitVectorIndex != grInfo.AfterIndex))
				{
					if (p.SplitPos.HardBreak)
						return false;
					p.SplitVectorIndex = grInfo.FirstIndex;
					p.ContentRealSplitPos = coords[p.SplitVectorIndex];
					p.SplitPosWithinVector = 0.0;
					k = -1;
					continue;
				}
				// MinVectorsBefore: a split at or before the group's first vector but after
				// BeforeIndex moves to the start of BeforeIndex, so the MinVectorsBefore vectors
				// ahead of the group go with it.
				while ((grInfo.Group.MinVectorsBefore > 0) && (p.SplitVectorIndex > grInfo.BeforeIndex))
				{
					if (p.SplitVectorIndex <= grInfo.FirstIndex)
					{
						if (!FC.EQ(p.SplitPosWithinVector, 0) || p.SplitVectorIndex != grInfo.BeforeIndex)
						{
							if (p.SplitPos.HardBreak)
								return false;
							p.SplitVectorIndex = grInfo.BeforeIndex;
							p.ContentRealSplitPos = coords[p.SplitVectorIndex];
							p.SplitPosWithinVector = 0.0;
							k = -1;
							goto nextGroup;
						}
					}
					else
						break;
				}
            nextGroup: ;
			}

			// A boundary split at index 0, inside or right after the header run, or at the footer
			// start would leave this piece with no body vector. In that case the split is only
			// allowed for an empty page area, with no split-if-large in the context, on a table
			// without Parent; then it moves forward to the start of the vector after the one first
			// tried, beyond the requested position, and is rechecked. It fails once that reaches
			// the footer.
			if (FC.EQ(p.SplitPosWithinVector, 0))
			{
				if ((p.SplitVectorIndex <= 0 || p.SplitVectorIndex > headerStartIndex) && 
					(p.SplitVectorIndex <= headerEndIndex + 1 || p.SplitVectorIndex >= footerStartIndex))
				{
					if (!p.SplitContext.IsPageAreaEmpty)
						return false;
					if (p.SplitContext.ContainsSplitIfLarge())
						return false;
					if (Parent != null)
						return false;

					initialVectorIndex++;
					if (initialVectorIndex >= footerStartIndex)
						return false;

					p.SplitVectorIndex = initialVectorIndex;
					p.ContentRealSplitPos = coords[p.SplitVectorIndex];
					goto checkVectorAgain;
				}
			}
			return true;
		}

		/// <summary>
		/// Finds a split position along one axis for the base splitting code. It chooses titles,
		/// rebuilds vector coordinates, finds the vector holding p.ContentRealSplitPos and
		/// validates it with CheckSplitPos. For a soft break it then walks backward to the nearest
		/// PreferredBreak vector outside the header and retries CheckSplitPos at its start, keeping
		/// the first candidate that stays on that exact boundary, otherwise the first result.
		/// Finally it sets ReprintHeaderSize for the piece that follows.
		/// </summary>
		private bool InternalFindSplitPosContent(TableSplitParams p, int[] ordinals, double[] sizes, TableVectorCollection vectors, TableVectorGroupCollection groups,
			bool isEdgeMin, bool isEdgeMax, bool isSplitMin, bool isSplitMax, double gridLineWidth)
		{
			TableResolvedInfo ri = RenderObject.ResolvedInfo;
			// Row splits use column titles once the split context has started a column, page
			// titles otherwise; column splits always use the page titles of the column groups.
			if (p.SplitVert)
			{
				p.RowHasRepeatedGridLines = false;
				if (p.SplitContext.ColumnStarted)
				{
					p.Header = ri.HorzColumnHeader;
					p.Footer = ri.HorzColumnFooter;
				}
				else
				{
					p.Header = ri.HorzPageHeader;
					p.Footer = ri.HorzPageFooter;
				}
			}
			else
			{
				p.RowHasRepeatedGridLines = false;
				p.Header = ri.VertPageHeader;
				p.Footer = ri.VertPageFooter;
			} 
			p.SplitPosWithinVector = 0;

			double halfGridLineWidth = gridLineWidth / 2;

			// Header index bounds, -1 without a header, feed the header-run tests in CheckSplitPos
			// and the preferred-break search below.
			int headerStartIndex = p.Header == null ? -1 : IndexOfNumber(ordinals, p.Header.Ordinals[0]);
			int headerEndIndex = p.Header == null ? -1 : IndexOfNumber(ordinals, p.Header.Ordinals[p.Header.Ordinals.Length - 1]);

			// Rebuild coords array, because it can be changed since last
			// calculation (in ResolveLayout method). This happens because we set
			// widths/heights for childern fragments and these childern (RenderControlFragment for example)
			// can have different heights.
			double[] coords = new double[sizes.Length + 1];
			for (int i = 1; i < sizes.Length + 1; i++)
				coords[i] = coords[i - 1] + sizes[i - 1];

			// Create list of groups
			ArrayList groupsInfo = BuildVectorGroupsList(ordinals, groups);

			// Find index of vector that contains specified split position.
			p.SplitVectorIndex = 0;
			// Linear search over coords for the vector whose span holds the position; a position
			// past the last vector leaves the index at Length and the method returns false.
			while (p.SplitVectorIndex < ordinals.Length)
			{
				if (FC.GEQ(p.ContentRealSplitPos, coords[p.SplitVectorIndex]) && FC.L(p.ContentRealSplitPos, coords[p.SplitVectorIndex + 1]))
					break;
				p.SplitVectorIndex++;
			}

			if (p.SplitVectorIndex >= ordinals.Length)
				return false;

			// realSplitParams keeps the state before CheckSplitPos moves anything, so each
			// preferred-break trial starts from the original request.
			TableSplitParams realSplitParams = (TableSplitParams)p.Clone();

			if (!CheckSplitPos(p, ordinals, sizes, coords, vectors, groups, isEdgeMin, isEdgeMax, isSplitMin, isSplitMax, gridLineWidth, halfGridLineWidth, headerStartIndex, headerEndIndex, groupsInfo,
				p.SplitPos.HardBreak ? p.SplitPos.SpaceForHardBreak : 0.0))
				return false;

			if (!p.SplitPos.HardBreak)
			{
				// Preferred breaks are only looked for when the split lies past the first vector.
				if ((p.SplitVectorIndex > 1) || 
					((p.SplitVectorIndex == 1) && !FC.EQ(p.SplitPosWithinVector, 0)))
				{

					TableSplitParams SplitParamsWithMinimalFooter = (TableSplitParams)p.Clone();
					// The search starts at the vector before a boundary split, or at the split
					// vector itself when cutting inside it; the header run and the vector right
					// after it are not eligible.
					int verticalTestIndex = FC.EQ(p.SplitPosWithinVector, 0) ? p.SplitVectorIndex - 1 : p.SplitVectorIndex;

                    while (true)
                    {
                        bool hasPreferredBreak = false;
                        for (; verticalTestIndex > 0; verticalTestIndex--)
                            if ((verticalTestIndex < headerStartIndex || verticalTestIndex > headerEndIndex + 1) &&
                                vectors.GetVectorPageBreakBehavior(ordinals[verticalTestIndex]) == PageBreakBehaviorEnum.PreferredBreak)
                            {
                                hasPreferredBreak = true;
                                break;
                            }

                        if (! hasPreferredBreak)
                        {
                            // No preferred break remains: the result of the first CheckSplitPos,
                            // saved in SplitParamsWithMinimalFooter, is restored.
                            p.AssignFrom(SplitParamsWithMinimalFooter);
                            break;
                        }
                        else
                        {
                            p.AssignFrom(realSplitParams);

                            p.SplitVectorIndex = verticalTestIndex;
                            // availableSpace is the distance from the requested position back to
                            // the candidate vector start, passed as the room left after the split.
                            double availableSpace = p.ContentRealSplitPos - coords[verticalTestIndex];
                            p.ContentRealSplitPos = coords[verticalTestIndex];
                            // A candidate counts only if CheckSplitPos leaves it on that exact
                            // boundary; if group rules moved it, the search continues with the
                            // next earlier vector.
                            if (CheckSplitPos(p, ordinals, sizes, coords, vectors, groups, isEdgeMin, isEdgeMax, isSplitMin, isSplitMax,
                                gridLineWidth, halfGridLineWidth, headerStartIndex, headerEndIndex, groupsInfo, availableSpace) &&
                                p.SplitVectorIndex == verticalTestIndex &&
                                FC.EQ(p.SplitPosWithinVector, 0.0))
                                break;
                            verticalTestIndex--;
                        }
                    }
				}
			}

            // At a boundary, header plus half a line; inside a vector with a header, header plus a
            // full line; inside a vector without a header, one line width when the cut vector
            // repeats lines, else zero. Example, width 2 and header 30: 31 at a boundary, 32
            // mid-vector.
            if (FC.EQ(p.SplitPosWithinVector, 0))
				p.ReprintHeaderSize = p.HeaderSize + halfGridLineWidth;
            else if (p.Header != null)
                p.ReprintHeaderSize = p.HeaderSize + gridLineWidth;
            else
            {
                p.ReprintHeaderSize = 0;
                if (p.SplitVert)
                {
                    if (p.RowHasRepeatedGridLines)
                        p.ReprintHeaderSize = gridLineWidth;
                }
                else
                {
                    if (p.ColHasRepeatedGridLines)
                        p.ReprintHeaderSize = gridLineWidth;
                }
            }

			return true;
		}

		/// <summary>
		/// Divides one axis between this piece and the new piece tf. tf gets the vectors before the
		/// split plus any repeated footer; this piece keeps the vectors from the split on, preceded
		/// by any repeated header, through the ref arrays. The other axis is cloned into tf
		/// unchanged. On a mid-vector split the cut vector appears in both pieces, sized
		/// SplitPosWithinVector and the remainder. New edges are then topped up with half or full
		/// grid lines so each side is sized like a table edge.
		/// </summary>
		private void InternalSplitContent(RenderTableFragment tf, TableSplitParams p, double gridLineWidth, bool vectorHasRepeatedGridLines, ref int[] splitOrdinals, ref double[] splitSizes,
			int[] nonSplitOrdinals, double[] nonSplitSizes, out int[] newSplitOrdinals, out double[] newSplitSizes,
			out int[] newNonSplitOrdinals, out double[] newNonSplitSizes)
		{
			tf._vertGridLineWidth = _vertGridLineWidth;
			tf._horzGridLineWidth = _horzGridLineWidth;

			// Clones keep the two pieces from sharing arrays, since later cuts and resizes replace
			// or modify them.
			newNonSplitOrdinals = (int[])nonSplitOrdinals.Clone();
			newNonSplitSizes = (double[])nonSplitSizes.Clone();
			int reprintHeaderSize = (p.Header == null) ? 0 : p.Header.Ordinals.Length;
			int reprintFooterSize = (p.Footer == null) ? 0 : p.Footer.Ordinals.Length;

			double halfGridLineWidth = gridLineWidth / 2;
			bool splitInVectorMiddle = !FC.EQ(p.SplitPosWithinVector, 0d);
			// splitOrds and splitSes hold the original arrays, because splitOrdinals and
			// splitSizes are reassigned below.
			int[] splitOrds = splitOrdinals;
			double[] splitSes = splitSizes;
			if (!splitInVectorMiddle)
			{
				// Boundary split example: 5 vectors, split at index 2, a footer of 1 and a header
				// of 1: tf gets 3 entries (2 body plus footer) and this piece 5 - 2 + 1 = 4
				// entries (header plus 3 body).
				newSplitOrdinals = new int[p.SplitVectorIndex + reprintFooterSize];
				newSplitSizes = new double[p.SplitVectorIndex + reprintFooterSize];
				Array.Copy(splitSes, newSplitSizes, p.SplitVectorIndex);
				Array.Copy(splitOrds, newSplitOrdinals, p.SplitVectorIndex);
				if (reprintFooterSize > 0)
				{
					for (int i = 0; i < p.Footer.Ordinals.Length; i++)
					{
						newSplitOrdinals[p.SplitVectorIndex + i] = p.Footer.Ordinals[i];
						newSplitSizes[p.SplitVectorIndex + i] = p.Footer.Sizes[i];
					}
					// A footer copied from inside the table gets half a line on its last vector so
					// it closes the piece; without a footer the last body vector gets that half
					// instead.
					if (!p.Footer.IsAtEdge)
						newSplitSizes[newSplitSizes.Length - 1] += halfGridLineWidth;
				}
				else
					newSplitSizes[newSplitSizes.Length - 1] += halfGridLineWidth;
				
				splitOrdinals = new int[splitOrdinals.Length - p.SplitVectorIndex + reprintHeaderSize];
				splitSizes = new double[splitSizes.Length - p.SplitVectorIndex + reprintHeaderSize];
				Array.Copy(splitSes, p.SplitVectorIndex, splitSizes, reprintHeaderSize, splitSizes.Length - reprintHeaderSize);
				Array.Copy(splitOrds, p.SplitVectorIndex, splitOrdinals, reprintHeaderSize, splitOrdinals.Length - reprintHeaderSize);
				// Without a header, the first remaining vector gains half a line and the method
				// ends; after an edge header nothing more is added.
				if (reprintHeaderSize == 0)
				{
					splitSizes[0] += halfGridLineWidth;
					return;
				}
				for (int i = 0; i < p.Header.Ordinals.Length; i++)
				{
					splitOrdinals[i] = p.Header.Ordinals[i];					
					splitSizes[i] = p.Header.Sizes[i];
				}
				if (!p.Header.IsAtEdge)
				{
					splitSizes[0] += halfGridLineWidth;
					return;
				}
			}
			else
			{
				// Mid-vector split example with no titles: sizes {10, 20, 30} cut at offset 8 in
				// index 1 give tf {10, 8} and this piece {12, 30}.
				newSplitOrdinals = new int[p.SplitVectorIndex + 1 + reprintFooterSize];
				newSplitSizes = new double[newSplitOrdinals.Length];
				newSplitOrdinals[p.SplitVectorIndex] = splitOrds[p.SplitVectorIndex];
				newSplitSizes[p.SplitVectorIndex] = p.SplitPosWithinVector;
				Array.Copy(splitSes, newSplitSizes, p.SplitVectorIndex);
				Array.Copy(splitOrds, newSplitOrdinals, p.SplitVectorIndex);
				if (reprintFooterSize > 0)
				{
					// With a footer, the cut part of the vector gains half a line for its boundary
					// with the footer.
					newSplitSizes[p.SplitVectorIndex] += halfGridLineWidth;
					for (int i = 0; i < p.Footer.Ordinals.Length; i++)
					{
						newSplitOrdinals[p.SplitVectorIndex + 1 + i] = p.Footer.Ordinals[i];
						newSplitSizes[p.SplitVectorIndex + 1 + i] = p.Footer.Sizes[i];
					}
					if (!p.Footer.IsAtEdge)
						newSplitSizes[newSplitSizes.Length - 1] += halfGridLineWidth;
				}
				splitOrdinals = new int[splitOrdinals.Length - p.SplitVectorIndex + reprintHeaderSize];
				splitSizes = new double[splitSizes.Length - p.SplitVectorIndex + reprintHeaderSize];
				splitOrdinals[reprintHeaderSize] = splitOrds[p.SplitVectorIndex];
				splitSizes[reprintHeaderSize] = splitSes[p.SplitVectorIndex] - p.SplitPosWithinVector;

				Array.Copy(splitSes, p.SplitVectorIndex + 1, splitSizes, reprintHeaderSize + 1, splitSizes.Length - 1 - reprintHeaderSize);
				Array.Copy(splitOrds, p.SplitVectorIndex + 1, splitOrdinals, reprintHeaderSize + 1, splitOrdinals.Length - 1 - reprintHeaderSize);
				// With a header, the remaining part of the cut vector gains half a line for its
				// boundary with the header.
				if (reprintHeaderSize > 0)
				{
					splitSizes[reprintHeaderSize] += halfGridLineWidth;
					for (int i = 0; i < p.Header.Ordinals.Length; i++)
					{
						splitOrdinals[i] = p.Header.Ordinals[i];
						splitSizes[i] = p.Header.Sizes[i];
					}
					if (!p.Header.IsAtEdge)
						splitSizes[0] += halfGridLineWidth;
				}
                // A cut row or column that repeats grid lines gets a full line on each new edge
                // not already closed by a title.
                if (vectorHasRepeatedGridLines)
                {
                    if (reprintHeaderSize == 0)
                        splitSizes[0] += gridLineWidth;
                    if (reprintFooterSize == 0)
                        newSplitSizes[newSplitSizes.Length - 1] += gridLineWidth;
                }
			}
		}

		/// <summary>
		/// Reads six line definitions from the style by numeric property id, without defaults; with
		/// checkBorders, each of the four edge lines that is unset falls back to a second property
		/// id. ResolveWidestGridLines passes false only for the table's own style.
		/// </summary>
		private void GetGridLines(Style style, bool checkBorders, out LineDef left, out LineDef top, out LineDef right, out LineDef bottom,
			out LineDef vert, out LineDef horz)
		{
			left = (LineDef)style.GetPropValueNoDef(41, this);
			top = (LineDef)style.GetPropValueNoDef(42, this);
			right = (LineDef)style.GetPropValueNoDef(43, this);
			bottom = (LineDef)style.GetPropValueNoDef(44, this);
			vert = (LineDef)style.GetPropValueNoDef(45, this);
			horz = (LineDef)style.GetPropValueNoDef(46, this);
			if (checkBorders)
			{
				if (left == null)
					left = (LineDef)style.GetPropValueNoDef(4, this);
				if (top == null)
					top = (LineDef)style.GetPropValueNoDef(5, this);
				if (right == null)
					right = (LineDef)style.GetPropValueNoDef(6, this);
				if (bottom == null)
					bottom = (LineDef)style.GetPropValueNoDef(7, this);
			}
		}

		/// <summary>
		/// Pixel counterpart of SetChildDimensions used when drawing: the cell's pixel range comes
		/// from coordsPx and is shrunk by grid line pixels. The first vector loses a full line
		/// unless it is a split edge without repeated lines; inner starts lose half a line with the
		/// odd pixel taken at the start. When childIsSplit, the child's own size converted by
		/// Document.FromRU replaces the range end. Returns false with zeros when no vector of the
		/// cell is present.
		/// </summary>
		private bool CalcChildDimensionsDraw(TableCell cell, RenderFragment rf, bool childIsSplit, double childSize,
			int minOrdinal, int maxOrdinal, int[] ordinals, double[] sizes, int[] coordsPx, int[] sizesPx,
			bool isEdgeMin, bool isEdgeMax, bool isSplitMin, bool isSplitMax,
			bool hasCellsWithGridLinesWhenSplitMin, bool hasCellsWithGridLinesWhenSplitMax,
			out int coordPx, out int sizePx, int gridLineWidthPx, double gridLineWidth, float dpi)
		{
			int indexFirst, indexLast;
			IndexesOfNumbersRange(ordinals, minOrdinal, maxOrdinal, out indexFirst, out indexLast);
            if (indexFirst == -1 || indexLast == -1)
            {
                coordPx = 0;
                sizePx = 0;
                return false;
            }
			coordPx = coordsPx[indexFirst];
			sizePx = coordsPx[indexLast + 1] - coordsPx[indexFirst];
			if (indexFirst == 0)
			{
				if ((!isSplitMin) || hasCellsWithGridLinesWhenSplitMin)
				{
					coordPx += gridLineWidthPx;
					sizePx -= gridLineWidthPx;
				}
			}
			else
			{
				// Example: a 3-pixel line moves the start by 2 and shortens the size by 2, leaving
				// 1 pixel to be taken at the far end of the previous cell.
				coordPx = coordPx + gridLineWidthPx / 2 + gridLineWidthPx % 2;
				sizePx = sizePx - gridLineWidthPx / 2 - gridLineWidthPx % 2;
			}
			if (childIsSplit)
				sizePx = Document.FromRU(childSize, dpi, false);
			else
			{
				if (indexLast == ordinals.Length - 1)
				{
					if ((!isSplitMax || hasCellsWithGridLinesWhenSplitMax) && maxOrdinal == ordinals[indexLast])
						sizePx -= gridLineWidthPx;
				}
				else
					sizePx -= gridLineWidthPx / 2;
			}
			return true;
		}

		/// <summary>
		/// Document-unit counterpart of SetChildDimensions used by Split to place cloned title
		/// cells: c sums the sizes before the cell's first present vector, size sums its vectors,
		/// and both are adjusted by grid shares. Repeated-line flags are not considered here.
		/// Returns false when no vector of the cell is present.
		/// </summary>
		private bool CalcChildDimensions(TableCell cell, int minOrdinal, int maxOrdinal, int[] ordinals, double[] sizes,
			bool isEdgeMin, bool isEdgeMax, bool isSplitMin, bool isSplitMax, out double c, out double size,
			double gridLineWidth)
		{
			c = 0d;
			size = 0d;
			int indexFirst = FirstIndexOfNumbersRange(ordinals, minOrdinal, maxOrdinal);
			if (indexFirst == -1)
				return false;
			c = 0;
			for (int i = 0; i < indexFirst; i++)
				c += sizes[i];
			size = 0.0;
			int indexLast = indexFirst;
			for (int i = indexFirst; (i < ordinals.Length) && (ordinals[i] >= minOrdinal) && (ordinals[i] <= maxOrdinal); i++)
			{
				size += sizes[i];
				indexLast++;
			}

			if (indexFirst == 0)
			{
				if (!isSplitMin)
				{
					c += gridLineWidth;
					size -= gridLineWidth;
				}
			}
			else
			{
				c += gridLineWidth / 2;
				size -= gridLineWidth / 2;
			}
			if (indexLast == ordinals.Length)
			{
				if (!isSplitMax && maxOrdinal == ordinals[indexLast - 1])
					size -= gridLineWidth;
			}
			else
				size -= gridLineWidth / 2;
			return true;
		}

		/// <summary>
		/// Rounds each vector size to pixels with Document.FromRU; if the pixels do not add up to
		/// max - min, JustifyCharsArray is asked to adjust pixelSizes toward that target.
		/// pixelCoords then holds running sums starting at min, one entry longer than pixelSizes.
		/// </summary>
		private void BuildPixelsArrays(double[] sizes, int min, int max, float dpi, out int[] pixelCoords, out int[] pixelSizes)
		{
			int targetSize = max - min;
			double realSize = 0.0;
			int calculatedSize = 0;
			pixelSizes = new int[sizes.Length];
			for (int i = 0; i < sizes.Length; i++)
			{
				pixelSizes[i] = Document.FromRU(sizes[i], dpi, false);
				realSize += sizes[i];
				calculatedSize += pixelSizes[i];
			}
			if (targetSize != calculatedSize)
				C1TextBase.JustifyCharsArray(ref pixelSizes, targetSize, calculatedSize, null, false, false);
			pixelCoords = new int[pixelSizes.Length + 1];
			pixelCoords[0] = min;
			for (int i = 1; i < pixelCoords.Length; i++)
			{
				pixelCoords[i] = pixelCoords[i - 1] + pixelSizes[i - 1];
			}
		}

		/// <summary>
		/// Adjusts one end of a grid line so it meets the crossing lines at that grid node; line1
		/// and line2 are the crossing lines on either side, and nothing changes when both are
		/// absent or zero width. At the table's first or last node the end first moves inside the
		/// outer line. If a crossing line outranks this one, the end is pulled back by half its
		/// width so that line covers the node; otherwise the end extends by half the relevant width
		/// to cover the node.
		/// </summary>
		private void CalcLinesIntersection(bool startOfLine, bool isMinVector, bool isMaxVector, int gridLineWidth, 
			GridLine line, GridLine line1, GridLine line2, ref int lineCoord)
		{
			int rank1 = 0, width1 = 0;
			if (line1 != null)
			{
				rank1 = line1.Rank;
				width1 = line1.Width;
			}
			int rank2 = 0, width2 = 0;
			if (line2 != null)
			{
				rank2 = line2.Rank;
				width2 = line2.Width;
			}
			if (width1 == 0 && width2 == 0)
				return;

			if (isMinVector)
				lineCoord += gridLineWidth / 2;
			else if (isMaxVector)
				lineCoord -= gridLineWidth / 2 + gridLineWidth % 2;

			// Example: a start at 100 meeting a higher-ranked crossing line of width 3 moves to
			// 102; meeting only lower-ranked lines of width 3 it moves to 99.
			int width = 0;
			if (line.Rank < rank1 || line.Rank < rank2)
			{
				if (line.Rank < rank1 && line.Rank < rank2)
					width = Math.Max(width1, width2);
				else if (line.Rank < rank1)
					width = width1;
				else width = width2;
				if (startOfLine)
					lineCoord += width / 2 + width % 2;
				else
					lineCoord -= width / 2;
			}
			else
			{
				if (line.Rank == rank1 || line.Rank == rank2)
				{
					if (line.Rank == rank1 && line.Rank == rank2)
						width = Math.Max(width1, width2);
					else if (line.Rank == rank1)
						width = width1;
					else width = width2;
				}
				else
					width = Math.Max(width1, width2);

				if (startOfLine)
					lineCoord -= width / 2;
				else
					lineCoord += width / 2 + width % 2;
			}
			// A one-pixel line's far end is pulled back one more pixel.
			if (line.Width == 1 && !startOfLine) lineCoord -= 1;
		}

		/// <summary>
		/// Tests whether the rectangle outline from index (left, top) to (right, bottom) can be
		/// drawn in this line's style: no segment on its four sides may already hold a drawn
		/// non-solid line, and each must either show this line or be able to take it.
		/// visibleLineCount counts segments already showing it. A failure on the top or left side
		/// lowers maxRight or maxBottom to the last good index, shrinking the caller's search.
		/// </summary>
		private bool CheckRectangle(GridLineMap map, GridLine line, int left, int top, int right, int bottom, ref int maxRight, ref int maxBottom, ref int visibleLineCount)
		{
			for (int i = left; i < right; i++)
			{
				GridLineStack gls = map.HorzLines[i, top];
				if (gls.HasDrawnAndNoSolid())
				{
					maxRight = i - 1;
					return false;
				}
				if (gls.IsLineVisible(line)) 
					visibleLineCount++;
				else if (!gls.IsLineCanBeDrawn(line))
				{
					maxRight = i - 1;
					return false;
				}
				gls = map.HorzLines[i, bottom];
				if (gls.HasDrawnAndNoSolid())
				{
					return false;
				}
				if (gls.IsLineVisible(line)) 
					visibleLineCount++;
				else if (!gls.IsLineCanBeDrawn(line))
				{
					return false;
				}
			}
			for (int i = top; i < bottom; i++)
			{
				GridLineStack gls = map.VertLines[left, i];
				if (gls.HasDrawnAndNoSolid())
				{
					maxBottom = i - 1;
					return false;
				}
				if (gls.IsLineVisible(line)) 
					visibleLineCount++;
				else if (!gls.IsLineCanBeDrawn(line))
				{
					maxBottom = i - 1;
					return false;
				}
				gls = map.VertLines[right, i];
				if (gls.HasDrawnAndNoSolid())
				{
					return false;
				}
				if (gls.IsLineVisible(line)) 
					visibleLineCount++;
				else if (!gls.IsLineCanBeDrawn(line))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Scans every rectangle cornered at (left, top) out to (right, bottom) and scores each by
		/// the share of its perimeter segments that already show the line. A full score returns at
		/// once; otherwise the best non-zero score wins. CheckRectangle may lower right and bottom
		/// through ref, so later iterations search a smaller area. Returns false when no candidate
		/// shows the line at all.
		/// </summary>
		private bool FindRectangle(GridLineMap map, GridLine line, int left, int top, int right, int bottom, out int bestRight, out int bestBottom)
		{
			double bestRatio = double.MinValue;
			bestRight = int.MinValue;
			bestBottom = int.MinValue;
			for (int i = left + 1; i <= right; i++)
				for (int j = top + 1; j <= bottom; j++)
				{
					// Perimeter in segments. Example: a 2 by 1 rectangle has 6; if 3 of them show
					// the line, the score is 0.5.
					int firstPerimeter = (i - left) * 2 + (j - top) * 2;
					int secondPerimeter = 0;
					if (CheckRectangle(map, line, left, top, i, j, ref right, ref bottom, ref secondPerimeter))
					{
						if (secondPerimeter == firstPerimeter)
						{
							bestRatio = 1.0;
							bestRight = i;
							bestBottom = j;
							return true;
						}
						else if (secondPerimeter != 0)
						{
							double ratio = (double)secondPerimeter / (double)firstPerimeter;
							if (ratio > bestRatio)
							{
								bestRatio = ratio;
								bestRight = i;
								bestBottom = j;
							}
						}
					}
				}
			return bestRatio > double.MinValue;
		}

		/// <summary>
		/// Draws the best rectangle found with one rectangle callback, then marks every outline
		/// segment that showed this line as drawn, so the straight-run pass in DrawGridLines skips
		/// them. At the table's outer edges the outline moves inside by half the line width, the
		/// odd pixel going inward at the right and bottom.
		/// </summary>
		private void DrawLineAsPartOfRect(DrawRectangleDelegate drawRectangleCallback, object cookie,
			GridLineMap map, GridLine line, int[] colPixelCoords, int[] rowPixelCoords, 
			int left, int top, int right, int bottom, int horzWidth, int vertWidth)
		{
			int bestRight = int.MinValue, bestBottom = int.MinValue;
			if (!FindRectangle(map, line, left, top, right, bottom, out bestRight, out bestBottom))
				return;
			int x1 = colPixelCoords[left];
			int x2 = colPixelCoords[bestRight];
			if (left == 0)
				x1 += vertWidth / 2;
			if (bestRight == _colsOrdinals.Length)
				x2 -= vertWidth / 2 + vertWidth % 2;
			int y1 = rowPixelCoords[top];
			int y2 = rowPixelCoords[bestBottom];
			if (top == 0)
				y1 += horzWidth / 2;
			if (bestBottom == _rowsOrdinals.Length)
				y2 -= horzWidth / 2 + horzWidth % 2;
            
			drawRectangleCallback(cookie, new Rectangle(x1, y1, x2 - x1, y2 - y1), line.LineDef, line.Width);
			for (int i = left; i < bestRight; i++)
			{
				if (map.HorzLines[i, top].IsLineVisible(line))
					map.HorzLines[i, top].SetIsDrawn(line.Source, true);
				if (map.HorzLines[i, bestBottom].IsLineVisible(line))
					map.HorzLines[i, bestBottom].SetIsDrawn(line.Source, true);
			}
			for (int i = top; i < bestBottom; i++)
			{
				if (map.VertLines[left, i].IsLineVisible(line))
					map.VertLines[left, i].SetIsDrawn(line.Source, true);
				if (map.VertLines[bestRight, i].IsLineVisible(line))
					map.VertLines[bestRight, i].SetIsDrawn(line.Source, true);
			}
		}

		/// <summary>
		/// Visits every horizontal, then every vertical segment not under a span, and where this
		/// source's line of the given type is still to be drawn, tries to draw it as part of a
		/// rectangle starting there.
		/// </summary>
		private void DrawGridLinesOfType(DrawRectangleDelegate drawRectangleDelegate, object cookie, GridLineMap map, GridLineSourceEnum source, GridLineTypeEnum type,
			int[] colPixelCoords, int[] rowPixelCoords, int horzWidth, int vertWidth)
		{
			for (int i = 0; i < _rowsOrdinals.Length; i++)
			{
				for (int j = 0; j < _colsOrdinals.Length; j++)
				{
					if (map.HorzLines[j, i].IsUnderSpan)
						continue;
					GridLine line = map.HorzLines[j, i][source];
					if (line != null && line.Type == type && map.HorzLines[j, i].IsLineMustDrawn(source))
						DrawLineAsPartOfRect(drawRectangleDelegate, cookie, map, line, colPixelCoords, rowPixelCoords, j, i, _colsOrdinals.Length, _rowsOrdinals.Length, horzWidth, vertWidth);
				}
			}
			for (int i = 0; i < _colsOrdinals.Length; i++)
			{
				for (int j = 0; j < _rowsOrdinals.Length; j++)
				{
					if (map.VertLines[i, j].IsUnderSpan)
						continue;
					GridLine line = map.VertLines[i, j][source];
					if (line != null && line.Type == type && map.VertLines[i, j].IsLineMustDrawn(source))
						DrawLineAsPartOfRect(drawRectangleDelegate, cookie, map, line, colPixelCoords, rowPixelCoords, i, j, _colsOrdinals.Length, _rowsOrdinals.Length, horzWidth, vertWidth);
				}
			}
		}

		/// <summary>
		/// Draws all lines of one source: first as rectangles, inside lines then around lines, then
		/// what is left as straight runs. For each row boundary it finds the next segment still to
		/// draw, extends the run over following segments of the same style not yet drawn, marking
		/// them drawn, trims both ends with CalcLinesIntersection and draws one line; column
		/// boundaries follow in the same way.
		/// </summary>
		private void DrawGridLines(DrawLineDelegate dld, DrawRectangleDelegate drd, object cookie, GridLineMap map, GridLineSourceEnum source,
			int[] colPixelCoords, int[] rowPixelCoords, int horzWidth, int vertWidth)
		{
			DrawGridLinesOfType(drd, cookie, map, source, GridLineTypeEnum.Inside, colPixelCoords, rowPixelCoords, horzWidth, vertWidth);
			DrawGridLinesOfType(drd, cookie, map, source, GridLineTypeEnum.Around, colPixelCoords, rowPixelCoords, horzWidth, vertWidth);

			for (int i = 0; i <= _rowsOrdinals.Length; i++)
			{
				int x, y;
				y = rowPixelCoords[i];
				// Outer boundaries move inside by half the line width, the odd pixel going inward
				// at the bottom, so the line stays within the piece's pixel range.
				if (i == 0)
					y += horzWidth / 2;
				else if (i == _rowsOrdinals.Length)
					y -= horzWidth / 2 + horzWidth % 2;
				for (int j = 0; j < _colsOrdinals.Length; )
				{
					for (; j < _colsOrdinals.Length; j++)
					{
						if (!map.HorzLines[j, i].IsLineMustDrawn(source))
							continue;
						else
							break;
					}
					if (j >= _colsOrdinals.Length)
						continue;
					GridLine line = map.HorzLines[j, i][source];
					int pos = j++;

					for (; j < _colsOrdinals.Length; j++)
						if (map.HorzLines[j, i].IsLineVisibleAndNotDrawn(line))
							map.HorzLines[j, i][line.Source].IsDrawn = true;
						else
							break;
					x = colPixelCoords[pos];

					// Each end is trimmed against the vertical lines above and below its node.
					CalcLinesIntersection(true, pos == 0, false, vertWidth, line,
                        map.GetTopLine(pos, i), map.GetBottomLine(pos, i), ref x);

					int tempx = colPixelCoords[j];
					CalcLinesIntersection(false, false, j == _colsOrdinals.Length, vertWidth, line,
                        map.GetTopLine(j, i), map.GetBottomLine(j, i), ref tempx);
					dld(cookie, new Point(x, y), new Point(tempx, y), line.LineDef, line.Width);
				}
			}
			for (int i = 0; i <= _colsOrdinals.Length; i++)
			{
				int x, y;
				x = colPixelCoords[i];
				if (i == 0)
					x += vertWidth / 2;
				else if (i == _colsOrdinals.Length)
					x -= vertWidth / 2 + vertWidth % 2;
				for (int j = 0; j < _rowsOrdinals.Length; )
				{
					for (; j < _rowsOrdinals.Length; j++)
					{
						if (!map.VertLines[i, j].IsLineMustDrawn(source))
							continue;
						else
							break;
					}
					if (j >= _rowsOrdinals.Length)
						continue;
					GridLine line = map.VertLines[i, j][source];
					int pos = j++;
					for (; j < _rowsOrdinals.Length; j++)
						if (map.VertLines[i, j].IsLineVisibleAndNotDrawn(line))
							map.VertLines[i, j][source].IsDrawn = true;
						else
							break;
					y = rowPixelCoords[pos];
					CalcLinesIntersection(true, pos == 0, false, horzWidth, line,
                        map.GetLeftLine(i, pos), map.GetRightLine(i, pos), ref y);
					int tempy = rowPixelCoords[j];
					CalcLinesIntersection(false, false, j == _rowsOrdinals.Length, horzWidth, line,
                        map.GetLeftLine(i, j), map.GetRightLine(i, j), ref tempy);
					dld(cookie, new Point(x, y), new Point(x, tempy), line.LineDef, line.Width);
				}
			}
		}

		/// <summary>
		/// Stores a GridLine of the given source and type, its width turned into device pixels by
		/// Document.GetDrawBorderWidth, in every stack of the inclusive index range that is not
		/// under a span. A null line definition changes nothing, so an unset style line leaves
		/// lower sources showing.
		/// </summary>
		private void PutGridLine(GridLineStack[,] lines, GridLineSourceEnum source, GridLineTypeEnum type,
			LineDef lineDef, Style style, float dpi, int leftIndex, int topIndex, int rightIndex, int bottomIndex)
		{
			if (lineDef == null)
				return;
			double gridLineWidthAbs = Document.GetLengthAbsValue((LengthAbs)lineDef.Width.AsUnit, style, this);
			int gridLineWidth = Document.GetDrawBorderWidth(gridLineWidthAbs, dpi);
			for (int x = leftIndex; x <= rightIndex; x++)
			{
				for (int y = topIndex; y <= bottomIndex; y++)
				{
					if (lines[x, y].IsUnderSpan)
						continue;
					lines[x, y][source] = new GridLine(gridLineWidth, lineDef, source, type);
				}
			}
		}

		/// <summary>
		/// Places a range's six lines: left and right as Around lines on the vertical boundaries
		/// before the first and after the last column index, vert as Inside lines on the boundaries
		/// between, and likewise top, horz and bottom on row boundaries. Boundary indexes run one
		/// past cell indexes, so rightIndex + 1 is the range's right edge.
		/// </summary>
		private void PutGridLines(GridLineMap map, GridLineSourceEnum source, Style style,
			LineDef left, LineDef top, LineDef right, LineDef bottom, LineDef vert, LineDef horz,
			int leftIndex, int topIndex, int rightIndex, int bottomIndex, float dpiX, float dpiY)
		{
			PutGridLine(map.VertLines, source, GridLineTypeEnum.Around, left, style, dpiX, leftIndex, topIndex, leftIndex, bottomIndex);
			PutGridLine(map.VertLines, source, GridLineTypeEnum.Inside, vert, style, dpiX, leftIndex + 1, topIndex, rightIndex, bottomIndex);
			PutGridLine(map.VertLines, source, GridLineTypeEnum.Around, right, style, dpiX, rightIndex + 1, topIndex, rightIndex + 1, bottomIndex);
			PutGridLine(map.HorzLines, source, GridLineTypeEnum.Around, top, style, dpiY, leftIndex, topIndex, rightIndex, topIndex);
			PutGridLine(map.HorzLines, source, GridLineTypeEnum.Inside, horz, style, dpiY, leftIndex, topIndex + 1, rightIndex, bottomIndex);
			PutGridLine(map.HorzLines, source, GridLineTypeEnum.Around, bottom, style, dpiY, leftIndex, bottomIndex + 1, rightIndex, bottomIndex + 1);
		
		}

		private void PutGridLines(GridLineMap map, GridLineSourceEnum source, Style style,
			int leftIndex, int topIndex, int rightIndex, int bottomIndex, float dpiX, float dpiY)
		{
			LineDef left, top, right, bottom, vert, horz;
			GetGridLines(style, true, out left, out top, out right, out bottom, out vert, out horz);
			PutGridLines(map, source, style, left, top, right, bottom, vert, horz, leftIndex, topIndex, rightIndex, bottomIndex, dpiX, dpiY);
		}

		// Searches for cell by iterating the list of visible cells
		private int FindCell(List<CellDrawInfo> cells, int row, int col)
		{
			for (int i = 0; i < cells.Count; i++)
			{
				if (cells[i].Left <= col && cells[i].Right >= col &&
					cells[i].Top <= row && cells[i].Bottom >= row)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Builds the grid line map and the list of visible cells. Cells are taken in collection
		/// order, skipping any that overlap a table slot already taken, and mapped to index ranges
		/// in this piece. Boundaries that must not show are flagged IsUnderSpan: interior
		/// boundaries of spanned cells, edges cut by a split without repeated lines, and split
		/// edges with no cell. Lines are then put by source; per stack the highest source set,
		/// cells highest and table lowest, becomes the shown line whatever the order.
		/// </summary>
		private void BuildDrawInfo(float dpiX, float dpiY, out GridLineMap result, out List<CellDrawInfo> visibleCells)
		{
			result = new GridLineMap(_colsOrdinals.Length, _rowsOrdinals.Length);
			visibleCells = new List<CellDrawInfo>();
			{
				// draw cells
				bool[,] filled = new bool[Cells.MaxRow + 1, Cells.MaxCol + 1];
				CellDrawInfo cdi = new CellDrawInfo();
				for (int i = 0; i < Cells.Count; i++)
				{
					TableCell cell = Cells[i];
					// The first cell is always taken; a later cell is skipped once hasUnfilled
					// finds any of its slots already filled.
					if (i != 0)
					{
						bool hasUnfilled = false;
						for (int r = cell.Row; r <= cell.LastRow; r++)
						{
							for (int c = cell.Col; c <= cell.LastCol; c++)
							{
								if (filled[r, c])
								{
									hasUnfilled = true;
									break;
								}
							}
							if (hasUnfilled)
								break;
						}
						if (hasUnfilled)                        
							continue;
					}
					for (int r = cell.Row; r <= cell.LastRow; r++)
					{
						for (int c = cell.Col; c <= cell.LastCol; c++)
						{
							filled[r, c] = true;
						}
					}
					
					// A cell with no row or no column present in this piece is not visible here,
					// though its slots stay marked in filled.
					IndexesOfNumbersRange(_rowsOrdinals, cell.Row, cell.LastRow, out cdi.Top, out cdi.Bottom);
					if (cdi.Top == -1 || cdi.Bottom == -1)
						continue;
					IndexesOfNumbersRange(_colsOrdinals, cell.Col, cell.LastCol, out cdi.Left, out cdi.Right);
					if (cdi.Left == -1 || cdi.Right == -1)
						continue;
					cdi.Cell = cell;
					visibleCells.Add(cdi);
					// On a split edge without repeated lines, neither from the piece nor from the
					// cell, the cell's segments on that edge are hidden.
					if (cdi.Left == 0 && SplitByLeftCol && !LeftColHasRepeatedGridLines && !cell.GetRepeatGridLinesHorz())
					{
						for (int j = cdi.Top; j <= cdi.Bottom; j++)
							result.VertLines[cdi.Left, j].IsUnderSpan = true;
					}
					if (cdi.Right == _colsOrdinals.Length - 1 && SplitByRightCol && !RightColHasRepeatedGridLines && !cell.GetRepeatGridLinesHorz())
					{
						for (int j = cdi.Top; j <= cdi.Bottom; j++)
							result.VertLines[_colsOrdinals.Length, j].IsUnderSpan = true;
					}
					if (cdi.Top == 0 && SplitByTopRow && !TopRowHasRepeatedGridLines && !cell.GetRepeatGridLinesVert())
					{
						for (int j = cdi.Left; j <= cdi.Right; j++)
							result.HorzLines[j, cdi.Top].IsUnderSpan = true;
					}
					if (cdi.Bottom == _rowsOrdinals.Length - 1 && SplitByBottomRow && !BottomRowHasRepeatedGridLines && !cell.GetRepeatGridLinesVert())
					{
						for (int j = cdi.Left; j <= cdi.Right; j++)
							result.HorzLines[j, _rowsOrdinals.Length].IsUnderSpan = true;
					}
					// A cell spanning several rows hides the horizontal boundaries inside it;
					// where its span is cut at the piece's first or last row, the outer boundary
					// is hidden too unless the cell repeats lines.
					if (cell.SpanRows > 1)
					{
						if (cdi.Top == 0 && _rowsOrdinals[cdi.Top] != cell.Row && !cell.GetRepeatGridLinesVert())
						{
							for (int k = cdi.Left; k <= cdi.Right; k++)
								result.HorzLines[k, cdi.Top].IsUnderSpan = true;
						}
						if (cdi.Bottom == _rowsOrdinals.Length - 1 && _rowsOrdinals[cdi.Bottom] != cell.LastRow && !cell.GetRepeatGridLinesVert())
						{
							for (int k = cdi.Left; k <= cdi.Right; k++)
								result.HorzLines[k, cdi.Bottom + 1].IsUnderSpan = true;
						}
						for (int k = cdi.Left; k <= cdi.Right; k++)
						{
							for (int k1 = cdi.Top + 1; k1 <= cdi.Bottom; k1++)
							{
								result.HorzLines[k, k1].IsUnderSpan = true;
							}
						}
					}

					if (cell.SpanCols > 1)
					{
						if (cdi.Left == 0 && _colsOrdinals[cdi.Left] != cell.Col && !cell.GetRepeatGridLinesHorz())
						{
							for (int k = cdi.Top; k <= cdi.Bottom; k++)
								result.VertLines[cdi.Left, k].IsUnderSpan = true;
						}
						if (cdi.Right == _colsOrdinals.Length - 1 && _colsOrdinals[cdi.Right] != cell.LastCol && !cell.GetRepeatGridLinesHorz())
						{
							for (int k = cdi.Top; k <= cdi.Bottom; k++)
								result.VertLines[cdi.Right + 1, k].IsUnderSpan = true;
						}
						for (int k = cdi.Left + 1; k <= cdi.Right; k++)
						{
							for (int k1 = cdi.Top; k1 <= cdi.Bottom; k1++)
							{
								result.VertLines[k, k1].IsUnderSpan = true;
							}
						}
					}
				}
				// Split edges not covered by any visible cell are hidden as well, unless the table
				// repeats lines in that direction.
				if (SplitByLeftCol && !RenderObject.RepeatGridLinesHorz)
				{
					for (int i = 0; i < _rowsOrdinals.Length; i++)
					{
						if (FindCell(visibleCells, i, 0) == -1)
							result.VertLines[0, i].IsUnderSpan = true;
					}
				}
				if (SplitByRightCol && !RenderObject.RepeatGridLinesHorz)
				{
					for (int i = 0; i < _rowsOrdinals.Length; i++)
					{
						if (FindCell(visibleCells, i, _colsOrdinals.Length - 1) == -1)
							result.VertLines[_colsOrdinals.Length, i].IsUnderSpan = true;
					}
				}
				if (SplitByTopRow && !RenderObject.RepeatGridLinesVert)
				{
					for (int i = 0; i < _colsOrdinals.Length; i++)
					{
						if (FindCell(visibleCells, 0, i) == -1)
							result.HorzLines[i, 0].IsUnderSpan = true;
					}
				}
				if (SplitByBottomRow && !RenderObject.RepeatGridLinesVert)
				{					
					for (int i = 0; i < _colsOrdinals.Length; i++)
					{
						if (FindCell(visibleCells, _rowsOrdinals.Length - 1, i) == -1)
							result.HorzLines[i, _rowsOrdinals.Length].IsUnderSpan = true;
					}
				}

				// Cell lines are put first but still win, because stacks keep the highest source
				// as the shown line.
				for (int i = 0; i < visibleCells.Count; i++)
					PutGridLines(result, GridLineSourceEnum.Cell, visibleCells[i].Cell.Style,
						visibleCells[i].Left, visibleCells[i].Top, visibleCells[i].Right, visibleCells[i].Bottom, dpiX, dpiY);

				LineDef left, top, right, bottom, vert, horz;
				int leftIndex, topIndex, rightIndex, bottomIndex;
				// draw user groups
				foreach (UserCellGroup gr in UserCellGroups)
				{
					GetGridLines(gr.Style, true, out left, out top, out right, out bottom, out vert, out horz);
					// A user group with none of its six lines set is skipped.
					if (left == null && top == null && right == null && bottom == null && vert == null && horz == null)
						continue;
					for (int i = 0; i < gr.Ranges.Length; i++)
					{

						IndexesOfRectangle(gr.Ranges[i], out leftIndex, out topIndex, out rightIndex, out bottomIndex);
						if (leftIndex == -1 || topIndex == -1 || rightIndex == -1 || bottomIndex == -1)
							continue;
						
						PutGridLines(result, GridLineSourceEnum.UserCellGroup, gr.Style,
							left, top, right, bottom, vert, horz, leftIndex, topIndex, rightIndex, bottomIndex, dpiX, dpiY);
					}
				}
				// draw cols
				for (int i = 0; i < _colsOrdinals.Length; i++)
				{
					// Column and row styles apply across the whole height or width of this piece.
					TableCol col = Cols.FindCol(_colsOrdinals[i]);
					if (col == null)
						continue;
					PutGridLines(result, GridLineSourceEnum.Col, col.Style, i, 0, i, _rowsOrdinals.Length - 1, dpiX, dpiY);
				}
				// draw colgroups
				ArrayList colGroups = BuildVectorGroupsList(_colsOrdinals, ColGroups);
				foreach (GroupInfo gr in colGroups)
				{
					PutGridLines(result, GridLineSourceEnum.ColGroup, gr.Group.Style, gr.FirstIndex, 0, gr.LastIndex, _rowsOrdinals.Length - 1, dpiX, dpiY);
				}
				// draw rows
				for (int i = 0; i < _rowsOrdinals.Length; i++)
				{
					TableRow row = Rows.FindRow(_rowsOrdinals[i]);
					if (row == null)
						continue;
					PutGridLines(result, GridLineSourceEnum.Row, row.Style, 0, i, _colsOrdinals.Length - 1, i, dpiX, dpiY);
				}
				// draw rowgroups
				ArrayList rowGroups = BuildVectorGroupsList(_rowsOrdinals, RowGroups);
				foreach (GroupInfo gr in rowGroups)
				{
					PutGridLines(result, GridLineSourceEnum.RowGroup, gr.Group.Style, 0, gr.FirstIndex, _colsOrdinals.Length - 1, gr.LastIndex, dpiX, dpiY);
				}
				// draw table
				vert = (LineDef)RenderObject.Style.GetPropValue(45, this);
				PutGridLine(result.VertLines, GridLineSourceEnum.Table, GridLineTypeEnum.Inside, vert, RenderObject.Style, dpiX, 1, 0, _colsOrdinals.Length - 1, _rowsOrdinals.Length - 1);
				horz = (LineDef)RenderObject.Style.GetPropValue(46, this);
				PutGridLine(result.HorzLines, GridLineSourceEnum.Table, GridLineTypeEnum.Inside, horz, RenderObject.Style, dpiY, 0, 1, _colsOrdinals.Length - 1, _rowsOrdinals.Length - 1);
				if (LeftEdge)
					PutGridLine(result.VertLines, GridLineSourceEnum.Table, GridLineTypeEnum.Around, (LineDef)RenderObject.Style.GetPropValue(41, this), RenderObject.Style, dpiX, 0, 0, 0, _rowsOrdinals.Length - 1);
				else
					PutGridLine(result.VertLines, GridLineSourceEnum.Table, GridLineTypeEnum.Inside, vert, RenderObject.Style, dpiX, 0, 0, 0, _rowsOrdinals.Length - 1);
				if (RightEdge)
					PutGridLine(result.VertLines, GridLineSourceEnum.Table, GridLineTypeEnum.Around, (LineDef)RenderObject.Style.GetPropValue(43, this), RenderObject.Style, dpiX, _colsOrdinals.Length, 0, _colsOrdinals.Length, _rowsOrdinals.Length - 1);
				else
					PutGridLine(result.VertLines, GridLineSourceEnum.Table, GridLineTypeEnum.Inside, vert, RenderObject.Style, dpiX, _colsOrdinals.Length, 0, _colsOrdinals.Length, _rowsOrdinals.Length - 1);
				if (TopEdge)
					PutGridLine(result.HorzLines, GridLineSourceEnum.Table, GridLineTypeEnum.Around, (LineDef)RenderObject.Style.GetPropValue(42, this), RenderObject.Style, dpiX, 0, 0, _colsOrdinals.Length - 1, 0);
				else
					PutGridLine(result.HorzLines, GridLineSourceEnum.Table, GridLineTypeEnum.Inside, horz, RenderObject.Style, dpiX, 0, 0, _colsOrdinals.Length - 1, 0);
				if (BottomEdge)
					PutGridLine(result.HorzLines, GridLineSourceEnum.Table, GridLineTypeEnum.Around, (LineDef)RenderObject.Style.GetPropValue(44, this), RenderObject.Style, dpiX, 0, _rowsOrdinals.Length, _colsOrdinals.Length - 1, _rowsOrdinals.Length);
				else
					PutGridLine(result.HorzLines, GridLineSourceEnum.Table, GridLineTypeEnum.Inside, horz, RenderObject.Style, dpiX, 0, _rowsOrdinals.Length, _colsOrdinals.Length - 1, _rowsOrdinals.Length);
			}
		}

		/// <summary>
		/// Lists the row ordinals of this piece belonging to a page or column header group, and
		/// separately to a page or column footer group; an empty list becomes null. A row in
		/// several qualifying groups is listed once per group.
		/// </summary>
		private void GetTopBottomHeadersInfo(out int[] topHeaderRows, out int[] bottomFooterRows)
		{
			List<int> topHeaderList = new List<int>();
			List<int> bottomFooterList = new List<int>();
			for (int i = 0; i < _rowsOrdinals.Length; i++)
			{
				ArrayList grs = RenderObject.RowGroups.FindGroupsAtPos(_rowsOrdinals[i]);
				if (grs != null && grs.Count > 0)
				{
					foreach (TableVectorGroup gr in grs)
					{
						if (gr.PageHeader || gr.ColumnHeader)
							topHeaderList.Add(_rowsOrdinals[i]);
						if (gr.PageFooter || gr.ColumnFooter)
							bottomFooterList.Add(_rowsOrdinals[i]);
					}
				}
			}
			topHeaderRows = topHeaderList.Count > 0 ? topHeaderList.ToArray() : null;
			bottomFooterRows = bottomFooterList.Count > 0 ? bottomFooterList.ToArray() : null;
		}

		/// <summary>
		/// Column counterpart of GetTopBottomHeadersInfo; only page header and page footer groups
		/// count here.
		/// </summary>
		private void GetLeftRightHeadersInfo(out int[] leftHeaderCols, out int[] rightFooterCols)
		{
			List<int> leftHeaderList = new List<int>();
			List<int> rightFooterList = new List<int>();

			for (int i = 0; i < _colsOrdinals.Length; i++)
			{
				ArrayList grs = RenderObject.ColGroups.FindGroupsAtPos(_colsOrdinals[i]);
				if (grs != null && grs.Count > 0)
				{
					foreach (TableVectorGroup gr in grs)
					{
						if (gr.PageHeader)
							leftHeaderList.Add(_colsOrdinals[i]);
						if (gr.PageFooter)
							rightFooterList.Add(_colsOrdinals[i]);
					}
				}
			}
			leftHeaderCols = leftHeaderList.Count > 0 ? leftHeaderList.ToArray() : null;
			rightFooterCols = rightFooterList.Count > 0 ? rightFooterList.ToArray() : null;
		}

        /// <summary>
        /// Вызывается для изменения реальных геометрических размеров имеющегося фрагмента
        /// </summary>
        /// <param name="x">Новая левая координата фрагмента</param>
        /// <param name="y">Новая верхняя координата фрагмента</param>
        /// <param name="width">Новая ширина фрагмента</param>
        /// <param name="height">Высота фрагмента</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override internal void ChangeResolvedDimensions(double x, double y, double width, double height)
		{
			// Resets layout, sets the new position and size with columns, rows and grid lines
			// marked resolved, then scales each column and row size by the change in child width
			// or height in proportion to its share of the old child size, and lays out again.
			// Example: columns 40 and 60, old child width 100, new 120: the increment of 20 gives
			// 48 and 72.
			TableResolvedInfo ri = RenderObject.ResolvedInfo;
			// Old child sizes are read before ResetLayoutDimensions, since they are the base of
			// the scaling below.
			double oldChildWidth = ri.ChildWidth;
			double oldChildHeight = ri.ChildHeight;
			RenderObject.ResetLayoutDimensions();
            ri.SetDim(RefDim.RelLeft, x);
            ri.SetDim(RefDim.RelTop, y);
            ri.SetDim(RefDim.Width, width);
            ri.SetDim(RefDim.Height, height);
			ri.GridLinesResolved = true;
			ri.ColsResolved = true;
			ri.RowsResolved = true;
			if (_colsSizes.Length > 0)
			{
				double increment = ri.ChildWidth - oldChildWidth;
				for (int i = 0; i < _colsSizes.Length; i++)
					_colsSizes[i] += increment * _colsSizes[i] / oldChildWidth;
			}
			if (_rowsSizes.Length > 0)
			{
				double increment = ri.ChildHeight - oldChildHeight;
				for (int i = 0; i < _rowsSizes.Length; i++)
					_rowsSizes[i] += increment * _rowsSizes[i] / oldChildHeight;
			}
			ResolveLayout();
		}

		#region Stretching

        /// <summary>
        /// Decides whether the table should be laid out again to stretch vectors into spare page
        /// space. A nested table never stretches. Columns are considered only for a piece at the
        /// table top whose width is Auto and whose right side FC.L finds short of the page area's
        /// right; rows likewise for a piece at the left edge with Auto height. New stretched
        /// vectors are appended to, or become, the resolved info's lists, and true means any were
        /// built.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected internal override bool IsReresolvingNeeded(PageAreaBase pageArea, double left, double top, double width, double height)
		{
			if (RenderObject.Parent != null)
				return false; //While resolving layout of TableCellFragment, we have zero pageArea, no need to stretch vectors

			TableResolvedInfo ri = RenderObject.ResolvedInfo;
			TableResolvedInfo.StretchedVectorCollection stretchedCols = null, stretchedRows = null;
			if (TopEdge)
			{
				if (FC.L(left + width, pageArea.Bounds.Right))
				{
					Unit actualWidth = RenderObject.ActualWidth;
					if (actualWidth.IsAuto)
						stretchedCols = BuildStretchedVectors(Cols, _colsOrdinals, _colsSizes, pageArea.Bounds.Right - left - InnerLeft - InnerRight, InnerWidth,
							SplitByLeftCol, SplitByRightCol, RenderObject.StretchColumns, _vertGridLineWidth,
                            ri.VertPageHeader == null ? null : ri.VertPageHeader.Ordinals, ri.VertPageFooter == null ? null : ri.VertPageFooter.Ordinals);
				}
			}
			if (LeftEdge)
			{
				if (FC.L(top + height, pageArea.Bounds.Bottom))
				{
					if (RenderObject.ActualHeight.IsAuto)
						stretchedRows = BuildStretchedVectors(Rows, _rowsOrdinals, _rowsSizes, pageArea.Bounds.Bottom - top - InnerTop - InnerBottom, InnerHeight,
							SplitByTopRow, SplitByBottomRow, RenderObject.StretchRows, _horzGridLineWidth,
							ri.HorzPageHeader == null ? null : ri.HorzPageHeader.Ordinals, ri.HorzPageFooter == null ? null : ri.HorzPageFooter.Ordinals);
				}
			}

			if (stretchedCols == null && stretchedRows == null)
				return false;

			if (ri.StretchedCols != null)
			{
				if (stretchedCols != null)
					ri.StretchedCols.AddRange(stretchedCols);
			}
			else
				ri.StretchedCols = stretchedCols;

			if (ri.StretchedRows != null)
			{
				if (stretchedRows != null)
					ri.StretchedRows.AddRange(stretchedRows);
			}
			else
				ri.StretchedRows = stretchedRows;
			return true;
		}
		#endregion Stretching

		#region Splitting overrides

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void GetHorzSplits(List<double> splits)
		{
			// Horizontal splits come from columns and vertical splits from rows.
			GetSplits(_colsOrdinals, _colsSizes, Cols, splits, _horzGridLineWidth);
		}

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void GetVertSplits(List<double> splits)
		{
			GetSplits(_rowsOrdinals, _rowsSizes, Rows, splits, _vertGridLineWidth);
		}

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void InternalPrepareForReresolving(
			FragmentResolvedInfo newResolvedInfo,
			FragmentResolvedInfo oldResolvedInfo, 
			SplitParams p, 
			ReresolvingModeEnum reresolvingMode, 
			ref bool forceChildrenReresolving)
		{
			// Carries resolved table state into the fresh resolved info before re-layout: title
			// infos, grid line and repeated-line data, and copies of the stretched vector lists,
			// so earlier stretching survives. Columns or rows stay resolved only if the new info
			// already has a width or height. Children are forced to re-resolve when the split
			// carries child split params.
			TableResolvedInfo ri = (TableResolvedInfo)newResolvedInfo;
			TableResolvedInfo oldRi = (TableResolvedInfo)oldResolvedInfo;
			ri.HorzHeadersResolved = oldRi.HorzHeadersResolved;
			ri.HorzPageHeader = oldRi.HorzPageHeader;
            ri.HorzPageFooter = oldRi.HorzPageFooter;
            ri.HorzColumnHeader = oldRi.HorzColumnHeader;
            ri.HorzColumnFooter = oldRi.HorzColumnFooter;
			ri.VertHeadersResolved = oldRi.VertHeadersResolved;
			ri.VertPageHeader = oldRi.VertPageHeader;
			ri.VertPageFooter = oldRi.VertPageFooter;
            ri.GridLinesResolved = oldRi.GridLinesResolved;

            ri.RepeatGridLinesCols = oldRi.RepeatGridLinesCols;
            ri.RepeatGridLinesRows = oldRi.RepeatGridLinesRows;
			// New collections are built so appending to the new info leaves the old lists
			// untouched.
			if (oldRi.StretchedCols != null)
			{
				ri.StretchedCols = new TableResolvedInfo.StretchedVectorCollection();
				ri.StretchedCols.AddRange(oldRi.StretchedCols);
			}
			if (oldRi.StretchedRows != null)
			{
				ri.StretchedRows = new TableResolvedInfo.StretchedVectorCollection();
				ri.StretchedRows.AddRange(oldRi.StretchedRows);
			}
			if (newResolvedInfo.HasDim(RefDim.Width))
				ri.ColsResolved = oldRi.ColsResolved;
			else
				ri.ColsResolved = false;
			if (newResolvedInfo.HasDim(RefDim.Height))
				ri.RowsResolved = oldRi.RowsResolved;
			else
				ri.RowsResolved = false;
			forceChildrenReresolving = (p != null) && (p.ChildrenSplitParams != null) && (p.ChildrenSplitParams.Count > 0);
		}

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected internal override void CalcLength(RefDim dim)
		{
			// While ResolveVectors runs, a request for the table's width, height or child extent
			// that is not yet known is treated as a cycle: a warning is added and the size is
			// resolved against the parent, child extents mapped to width or height. A known value
			// simply returns.
			TableResolvedInfo ri = RenderObject.ResolvedInfo;
			switch (dim)
			{
				case RefDim.Width:
				case RefDim.Height:
				case RefDim.ChildRight:
				case RefDim.ChildBottom:
					if (ri.VectorsResolving)
					{
						if (!ri.HasDim(dim))
						{
							Document.AddWarning(GenerateErrorEnum.ResolvingDimension, this, Strings.RenderTableFragment.Errors.CyclicReferenceInTable);
							if (dim == RefDim.ChildBottom)
								dim = RefDim.Height;
							else if (dim == RefDim.ChildRight)
								dim = RefDim.Width;
							ResolveLength(dim, LengthRef.Predefined.Parent);
						}
						return;
					}
					break;
			}
			base.CalcLength(dim);
		}

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void ResolveChildrenLayout(LengthBase width, LengthBase height)
		{
			// Main layout pass. The order matters: child offsets, then the widest grid lines
			// needed by vector sizing, then column and row sizes, then title infos built from
			// those sizes, then removal of titles not shown in this piece, and finally placing and
			// laying out every child. Each stage is guarded by a resolved flag, so reresolving
			// skips stages InternalPrepareForReresolving carried over. Removed title children are
			// still laid out and prepared with PrepareLayout(0, 0).
			TableResolvedInfo ri = RenderObject.ResolvedInfo;
			if (HasChildren)
			{
				foreach (RenderFragment rf in Children)
				{
					rf.ResolveOffsets();
				}
			}

			if (!ri.GridLinesResolved)
			{
				ResolveWidestGridLines();
				ri.GridLinesResolved = true;
			}
			double realHeight = 0, realWidth = 0;
			if (!ri.ColsResolved || !ri.RowsResolved)
			{
				ResolveVectors(width, height, ref realWidth, ref realHeight);
				ri.Width = realWidth + ri.LeftOffset + ri.RightOffset;
				ri.Height = realHeight + ri.TopOffset + ri.BottomOffset;
				ri.ColsResolved = true;
				ri.RowsResolved = true;
			}
			else
			{
				// Sizes already resolved: the content extent is recovered from the stored size
				// minus offsets.
				realHeight = ri.Height - ri.TopOffset - ri.BottomOffset;
				realWidth = ri.Width - ri.LeftOffset - ri.RightOffset;
			}

			if (!ri.HorzHeadersResolved) // Horz Headers / Footers
			{
				ri.HorzPageHeader = BuildTitleResolvedInfo(RowGroups.GetPageHeader(), true, false);
				ri.HorzPageFooter = BuildTitleResolvedInfo(RowGroups.GetPageFooter(), false, false);
                ri.HorzColumnHeader = BuildTitleResolvedInfo(RowGroups.GetColumnHeader(), true, false);
                ri.HorzColumnFooter = BuildTitleResolvedInfo(RowGroups.GetColumnFooter(), false, false);
			}

			if (!ri.VertHeadersResolved) // Vert Headers / Footers
			{
				ri.VertPageHeader = BuildTitleResolvedInfo(ColGroups.GetPageHeader(), true, true);
				ri.VertPageFooter = BuildTitleResolvedInfo(ColGroups.GetPageFooter(), false, true);
			}
			ArrayList removedChildFragments = new ArrayList();
			if (!ri.HorzHeadersResolved)
			{
				// Titles are removed after they were described, so BuildTitleResolvedInfo saw them
				// in place with their sizes and children.
				RemoveColumnHeaderFooter(ref realHeight, removedChildFragments);			
				if (!RenderObject.HasFragments && !RenderObject.HorzPageHeaderOnFirstPage && ri.HorzPageHeader != null)
					RemovePageHeader(ri.HorzPageHeader, _horzGridLineWidth, ref _rowsOrdinals, ref _rowsSizes, ref realHeight, removedChildFragments);
				if (!RenderObject.HorzPageFooterOnLastPage && ri.HorzPageFooter != null)
					RemovePageFooter(ri.HorzPageFooter, _horzGridLineWidth, ref _rowsOrdinals, ref _rowsSizes, ref realHeight, removedChildFragments);
				ri.HorzHeadersResolved = true;
				ri.Height = realHeight + ri.TopOffset + ri.BottomOffset;
			}

			if (!ri.VertHeadersResolved)
			{
				if (!RenderObject.HasFragments && !RenderObject.VertPageHeaderOnFirstPage && ri.VertPageHeader != null)
					RemovePageHeader(ri.VertPageHeader, _vertGridLineWidth, ref _colsOrdinals, ref _colsSizes, ref realWidth, removedChildFragments);
				if (!RenderObject.VertPageFooterOnLastPage && ri.VertPageFooter != null)
					RemovePageFooter(ri.VertPageFooter, _vertGridLineWidth, ref _colsOrdinals, ref _colsSizes, ref realWidth, removedChildFragments);
				ri.VertHeadersResolved = true;
				ri.Width = realWidth + ri.LeftOffset + ri.RightOffset;
			}

			// Row and column coordinates are running sums of sizes, and each child's cell position
			// and size come from them through SetChildDimensions. A child whose known width or
			// height differs gets ChangeResolvedDimensions to re-layout; otherwise only its
			// dimensions are set.
			if (HasChildren)
			{
				double[] rowCoords = new double[_rowsOrdinals.Length + 1];
				for (int i = 1; i < rowCoords.Length; i++)
					rowCoords[i] = rowCoords[i - 1] + _rowsSizes[i - 1];

				double[] colCoords = new double[_colsOrdinals.Length + 1];
				for (int i = 1; i < colCoords.Length; i++)
					colCoords[i] = colCoords[i - 1] + _colsSizes[i - 1];

                double cellXCoord = 0.0, cellYCoord = 0.0, cellWidth = 0.0, cellHeight = 0.0;
				foreach (RenderFragment rf in Children)
				{
					TableCell cell = rf.RenderObject.TableCellInt;

					SetChildDimensions(cell, rf, cell.Row, cell.LastRow, _rowsOrdinals, _rowsSizes, rowCoords, SplitByTopRow, SplitByBottomRow,
						TopRowHasRepeatedGridLines, BottomRowHasRepeatedGridLines, _horzGridLineWidth,
						ref cellYCoord, ref cellHeight);
					SetChildDimensions(cell, rf, cell.Col, cell.LastCol, _colsOrdinals, _colsSizes, colCoords, SplitByLeftCol, SplitByRightCol,
						LeftColHasRepeatedGridLines, RightColHasRepeatedGridLines, _vertGridLineWidth,
						ref cellXCoord, ref cellWidth);

					FragmentResolvedInfo rfri = rf.RenderObject.ResolvedInfo;
                    if ((rfri.HasDim(RefDim.Width) && !FC.EQ(rfri.Width, cellWidth)) ||
                        (rfri.HasDim(RefDim.Height) && !FC.EQ(rfri.Height, cellHeight)))
                        rf.ChangeResolvedDimensions(cellXCoord, cellYCoord, cellWidth, cellHeight);
                    else
                    {
                        rfri.SetDim(RefDim.RelLeft, cellXCoord);
                        rfri.SetDim(RefDim.RelTop, cellYCoord);
                        rfri.SetDim(RefDim.Width, cellWidth);
                        rfri.SetDim(RefDim.Height, cellHeight);
                    }
				}
			}
			if (HasChildren)
			{
				foreach (RenderFragment rf in Children)
				{
					rf.ResolveLayout();
				}
			}

			foreach (RenderFragment rf in removedChildFragments)
			{
				rf.ResolveLayout();
				rf.PrepareLayout(0, 0);
			}
		}

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override SplitParams CreateSplitParams()
		{ 
			// TableSplitParams carries the title, offset and repeated-line state used by the
			// finders and by Split.
			return new TableSplitParams();
		}

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override bool FindVertSplitPosContent(SplitParams p)
		{
            // Vertical splitting cuts between rows and uses the horizontal grid line width.
            return InternalFindSplitPosContent((TableSplitParams)p, _rowsOrdinals, _rowsSizes, Rows, RowGroups, TopEdge, BottomEdge, SplitByTopRow, SplitByBottomRow, _horzGridLineWidth);
		}

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override bool FindHorzSplitPosContent(SplitParams p)
		{
            return InternalFindSplitPosContent((TableSplitParams)p, _colsOrdinals, _colsSizes, Cols, ColGroups, LeftEdge, RightEdge, SplitByLeftCol, SplitByRightCol, _vertGridLineWidth);
		}

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void SplitVertContent(RenderFragment newFragment, SplitParams p)
		{
			TableSplitParams sp = (TableSplitParams)p;
			RenderTableFragment rf = (RenderTableFragment)newFragment;
            // The new piece receives the rows before the split; this piece keeps the rest, and
            // both keep all columns.
            InternalSplitContent(rf, sp, _horzGridLineWidth, sp.RowHasRepeatedGridLines, ref _rowsOrdinals, ref _rowsSizes, _colsOrdinals, _colsSizes, out rf._rowsOrdinals, out rf._rowsSizes, out rf._colsOrdinals, out rf._colsSizes);
		}

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void SplitHorzContent(RenderFragment newFragment, SplitParams p)
		{
			TableSplitParams sp = (TableSplitParams)p;
            RenderTableFragment rf = (RenderTableFragment)newFragment;
            InternalSplitContent(rf, sp, _vertGridLineWidth, sp.ColHasRepeatedGridLines, ref _colsOrdinals, ref _colsSizes, _rowsOrdinals, _rowsSizes, out rf._colsOrdinals, out rf._colsSizes, out rf._rowsOrdinals, out rf._rowsSizes);			
		}

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void Split(RenderFragment newFragment, SplitParams p)
		{
			// Sets the split-edge flags of both pieces before the base split, then re-adds title
			// cells. The new piece inherits the flags of the three sides the cut does not touch.
			// At a boundary the new piece's far edge and this piece's near edge are marked
			// unsplit; inside a vector, each side not closed by a repeated title is marked split,
			// with repeated lines when the cut vector has them. After base.Split, header cell
			// clones go into this piece and footer cell clones into the new piece, placed from
			// that piece's arrays.
			RenderTableFragment ft = (RenderTableFragment)newFragment;
			TableResolvedInfo ri = RenderObject.ResolvedInfo;
			TableSplitParams sp = (TableSplitParams)p;
			if (p.SplitVert)
			{
				ft.SplitByTopRow = SplitByTopRow;
				ft.SplitByLeftCol = SplitByLeftCol;
				ft.SplitByRightCol = SplitByRightCol;
				ft.TopRowHasRepeatedGridLines = TopRowHasRepeatedGridLines;
				ft.LeftColHasRepeatedGridLines = LeftColHasRepeatedGridLines;
				ft.RightColHasRepeatedGridLines = RightColHasRepeatedGridLines;
				if (FC.EQ(sp.SplitPosWithinVector, 0.0))
				{
					ft.SplitByBottomRow = false;
					ft.BottomRowHasRepeatedGridLines = false;
					SplitByTopRow = false;
					TopRowHasRepeatedGridLines = false;
				}
				else
				{
					if (sp.Footer == null)
					{
						ft.SplitByBottomRow = true;
						ft.BottomRowHasRepeatedGridLines = sp.RowHasRepeatedGridLines;
					}
					if (sp.Header == null)
					{
						SplitByTopRow = true;
						TopRowHasRepeatedGridLines = sp.RowHasRepeatedGridLines;
					}
				}
			}
			else
			{
				ft.SplitByLeftCol = SplitByLeftCol;
				ft.SplitByTopRow = SplitByTopRow;
				ft.SplitByBottomRow = SplitByBottomRow;
				ft.LeftColHasRepeatedGridLines = LeftColHasRepeatedGridLines;
				ft.TopRowHasRepeatedGridLines = TopRowHasRepeatedGridLines;
				ft.BottomRowHasRepeatedGridLines = BottomRowHasRepeatedGridLines;
				if (FC.EQ(sp.SplitPosWithinVector, 0.0))
				{
					ft.SplitByRightCol = false;
					ft.RightColHasRepeatedGridLines = false;
					SplitByLeftCol = false;
					LeftColHasRepeatedGridLines = false;
				}
				else
				{
					if (sp.Footer == null)
					{
						ft.SplitByRightCol = true;
						ft.RightColHasRepeatedGridLines = sp.ColHasRepeatedGridLines;
					}
					if (sp.Header == null)
					{
						SplitByLeftCol = true;
						LeftColHasRepeatedGridLines = sp.ColHasRepeatedGridLines;
					}
				}
			}
			base.Split(newFragment, p);
			ArrayList headerChildren = sp.Header == null ? null : sp.Header.Objects;
			ArrayList footerChildren = sp.Footer == null ? null : sp.Footer.Objects;
			if (sp.Header != null && headerChildren != null && headerChildren.Count > 0)
			{
				foreach (RenderFragment rf in headerChildren)
				{
					TableCell cell = rf.RenderObject.TableCellInt;
					double xc, width, yc, height;
					if (!CalcChildDimensions(cell, cell.Col, cell.LastCol, _colsOrdinals, _colsSizes,
							LeftEdge, RightEdge, SplitByLeftCol, SplitByRightCol, out xc, out width, _vertGridLineWidth))
						continue;
					if (!CalcChildDimensions(cell, cell.Row, cell.LastRow, _rowsOrdinals, _rowsSizes,
							TopEdge, BottomEdge, SplitByTopRow, SplitByBottomRow, out yc, out height, _horzGridLineWidth))
						continue;
					RenderFragment nrf = rf.Clone();
                    nrf.Bounds = new RectangleD(xc, yc, width, height);
					nrf.ParentInt = this;
					Children.Add(nrf);
				}
			}
			if (sp.Footer != null && footerChildren != null && footerChildren.Count > 0)
			{
				foreach (RenderFragment rf in footerChildren)
				{
					TableCell cell = rf.RenderObject.TableCellInt;
					double xc, width, yc, height;
					if (!ft.CalcChildDimensions(cell, cell.Col, cell.LastCol, ft._colsOrdinals, ft._colsSizes,
							ft.LeftEdge, ft.RightEdge, ft.SplitByLeftCol, ft.SplitByRightCol, out xc, out width, ft._vertGridLineWidth))
                        continue;
					if (!CalcChildDimensions(cell, cell.Row, cell.LastRow, ft._rowsOrdinals, ft._rowsSizes,
							ft.TopEdge, ft.BottomEdge, ft.SplitByTopRow, ft.SplitByBottomRow, out yc, out height, ft._horzGridLineWidth))
                        continue;
					RenderFragment nrf = rf.Clone();
                    nrf.Bounds = new RectangleD(xc, yc, width, height);
					nrf.ParentInt = ft;
					ft.Children.Add(nrf);
				}
			}
		}
		#endregion

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override DrawingFlagsEnum GetDrawingFlags(bool renderInputControls)
		{
			// Child drawing is done by DrawTableFragment through DrawCells, matching the
			// OwnsChildDrawing flag.
			return DrawingFlagsEnum.OwnsChildDrawing | DrawingFlagsEnum.BeginHyperlink;
		}

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void InternalDraw(System.Drawing.Graphics graphics, Rectangle clipRect, Rectangle drawRect, bool renderInputControls, bool renderChildren)
		{
			// Binds the drawing callbacks to the Graphics, passed as the cookie, and draws at its
			// DPI.
			DrawTableFragment(drawRect, clipRect, graphics.DpiX, graphics.DpiY, renderInputControls,
                new FillRectangleDelegate(FillRectangle), new DrawCellDelegate(DrawCell), new DrawLineDelegate(DrawLine),
				new DrawRectangleDelegate(DrawRectangle),
				graphics, renderChildren);
		}

		/// <summary>
		/// Rows use the vertical DPI and the draw rectangle's top and bottom; columns use the
		/// horizontal DPI and its left and right.
		/// </summary>
		private void CalculatePixelSizes(float dpiX, float dpiY, Rectangle drawRect, 
			out int[] rowCoords, out int[] rowSizes, out int[] colCoords, out int[] colSizes)
		{
			BuildPixelsArrays(_rowsSizes, drawRect.Top, drawRect.Bottom, dpiY, out rowCoords, out rowSizes);
			BuildPixelsArrays(_colsSizes, drawRect.Left, drawRect.Right, dpiX, out colCoords, out colSizes);
		}

		private void GetGridLineWidths(float dpiX, float dpiY, out double horzLineWidth, out double vertLineWidth)
		{
			// Pixel line widths stay as doubles here; RenderInfo rounds them.
			horzLineWidth = Document.FromRU(_horzGridLineWidth, dpiY, true);
			vertLineWidth = Document.FromRU(_vertGridLineWidth, dpiX, true);
		}

		/// <summary>
		/// Background fill bounds: the outer coordinates moved inward by half a line width, the odd
		/// pixel going to the right and bottom. Example: width 3, columns from 10 to 110: left 11,
		/// right 108.
		/// </summary>
		private void CalcFillCoords(int[] rowCoords, int[] colCoords, int horzGridLineWidth, int vertGridLineWidth, out int leftFillCoord, out int topFillCoord, out int rightFillCoord, out int bottomFillCoord)
		{
            leftFillCoord = colCoords[0] + horzGridLineWidth / 2;
            topFillCoord = rowCoords[0] + vertGridLineWidth / 2;
            rightFillCoord = colCoords[_colsOrdinals.Length] - horzGridLineWidth / 2 - horzGridLineWidth % 2;
            bottomFillCoord = rowCoords[_rowsOrdinals.Length] - vertGridLineWidth / 2 - vertGridLineWidth % 2;
		}

		/// <summary>
		/// The four callbacks below cast the cookie to Graphics, so DrawTableFragment itself only
		/// calls delegates.
		/// </summary>
		private void FillRectangle(object cookie, Rectangle rc, Style style, C1.FenleVel.Scripting.IScriptContext context)
		{
			FillRect((Graphics)cookie, rc, style, context);
		}

		private void DrawRectangle(object cookie, Rectangle rc, LineDef lineDef, float lineWidth)
		{
			lineDef.DrawRectangle((Graphics)cookie, lineWidth, rc.X, rc.Y, rc.Width, rc.Height);
		}

		private void DrawLine(object cookie, Point p1, Point p2, LineDef lineDef, float lineWidth)
		{
			lineDef.DrawLine((Graphics)cookie, lineWidth, p1.X, p1.Y, p2.X, p2.Y);
		}

		private void DrawCell(object cookie, RenderFragment rf, Rectangle drawRc, Rectangle clipRc, bool renderInputControls, bool renderChildren)
		{
			rf.Draw((Graphics)cookie, drawRc, clipRc, renderInputControls, renderChildren);
		}

		/// <summary>
		/// Fills backgrounds from the broadest to the narrowest: row groups, rows, column groups,
		/// columns, user groups, then cells; each later fill is drawn after, and so over, the
		/// earlier ones.
		/// </summary>
		private void FillBackgrounds(FillRectangleDelegate frd, object cookie, RenderInfo ri)
		{
			// row groups
			ArrayList rowGroups = BuildVectorGroupsList(_rowsOrdinals, RowGroups);
			foreach (GroupInfo gr in rowGroups)
				frd(cookie, ri.GetRowGroupRectangle(gr), gr.Group.Style, this);
			// rows
			for (int i = 0; i < _rowsOrdinals.Length; i++)
			{
				TableRow row = Rows.FindRow(_rowsOrdinals[i]);
				if (row == null)
					continue;
				frd(cookie, ri.GetRowRectangle(i), row.Style, this);
			}
			// col groups
			ArrayList colGroups = BuildVectorGroupsList(_colsOrdinals, ColGroups);
			foreach (GroupInfo gr in colGroups)
				frd(cookie, ri.GetColGroupRectangle(gr), gr.Group.Style, this);
			// cols
			for (int i = 0; i < _colsOrdinals.Length; i++)
			{
				TableCol col = Cols.FindCol(_colsOrdinals[i]);
				if (col == null)
					continue;
				frd(cookie, ri.GetColRectangle(i), col.Style, this);
			}
			// user groups
			foreach (UserCellGroup gr in UserCellGroups)
			{
				List<Rectangle> rects = ri.GetUserCellGroupRectangles(gr);
				foreach (Rectangle rc in rects)
					frd(cookie, rc, gr.Style, this);
			}
			// cells
			for (int i = 0; i < ri.VisibleCells.Count; i++)
				frd(cookie, ri.GetCellRectangle(i), ri.VisibleCells[i].Cell.Style, this);
		}

		private void DrawGridLines(DrawLineDelegate dld, DrawRectangleDelegate drd, object cookie, RenderInfo ri)
		{
			// Table lines are drawn first and only if the table style has grid lines; then every
			// source from RowGroup up to Cell in enum order.
			if (RenderObject.Style.IsHasGridLines(this))
				DrawGridLines(dld, drd, cookie, ri.GridLineMap, GridLineSourceEnum.Table, ri.ColCoords, ri.RowCoords, ri.HorzGridLineWidthPx, ri.VertGridLineWidthPx);
			for (GridLineSourceEnum source = GridLineSourceEnum.RowGroup; source <= GridLineSourceEnum.Cell; source++)
				DrawGridLines(dld, drd, cookie, ri.GridLineMap, source, ri.ColCoords, ri.RowCoords, ri.HorzGridLineWidthPx, ri.VertGridLineWidthPx);
		}

		/// <summary>
		/// Each child is drawn in its cell's pixel rectangle, computed separately for columns and
		/// rows.
		/// </summary>
		private void DrawCells(DrawCellDelegate dcd, object cookie, RenderInfo ri, Rectangle clipRc, float dpiX, float dpiY, bool renderInputControls)
		{
			if (!HasChildren)
				return;
			foreach (RenderFragment rf in Children)
			{
				TableCell cell = rf.RenderObject.TableCellInt;
				int x, y, width, height;
				CalcChildDimensionsDraw(cell, rf, !rf.RightEdge, rf.Bounds.Width, cell.Col, cell.LastCol, _colsOrdinals, _colsSizes, ri.ColCoords, ri.ColSizes,
					LeftEdge, RightEdge, SplitByLeftCol, SplitByRightCol, LeftColHasRepeatedGridLines, RightColHasRepeatedGridLines,
					out x, out width, ri.VertGridLineWidthPx, _vertGridLineWidth, dpiX);
				CalcChildDimensionsDraw(cell, rf, !rf.BottomEdge, rf.Bounds.Height, cell.Row, cell.LastRow, _rowsOrdinals, _rowsSizes, ri.RowCoords, ri.RowSizes,
					TopEdge, BottomEdge, SplitByTopRow, SplitByBottomRow, TopRowHasRepeatedGridLines, BottomRowHasRepeatedGridLines,
					out y, out height, ri.HorzGridLineWidthPx, _horzGridLineWidth, dpiY);
				dcd(cookie, rf, new Rectangle(x, y, width, height), clipRc, renderInputControls, true);
			}
		}

		/// <summary>
		/// Drawing order is backgrounds, then cell contents when renderChildren is set, then grid
		/// lines on top. RenderInfo is built once per call.
		/// </summary>
		internal void DrawTableFragment(Rectangle drawRc, Rectangle clipRc, float dpiX, float dpiY, bool renderInputControls,
			FillRectangleDelegate fillRectangleDelegate, DrawCellDelegate drawCellDelegate, DrawLineDelegate drawLineDelegate,
			DrawRectangleDelegate drawRectangleDelegate, object delegateCookie, bool renderChildren)
		{
			RenderInfo ri = new RenderInfo(this, drawRc, dpiX, dpiY);
			FillBackgrounds(fillRectangleDelegate, delegateCookie, ri);
			if (renderChildren && HasChildren)
				DrawCells(drawCellDelegate, delegateCookie, ri, clipRc, dpiX, dpiY, renderInputControls);
			DrawGridLines(drawLineDelegate, drawRectangleDelegate, delegateCookie, ri);
		}

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override bool ChildrenAlwaysCanSplitHorz
		{
			get { return true; }
		}

		/// <summary>
		/// Resets both widths and takes the maximum over every style in the table: cells, user
		/// groups, columns, column groups, rows, row groups and, without the edge fallback, the
		/// table style. One width per direction is then used at every boundary during layout.
		/// </summary>
		private void ResolveWidestGridLines()
		{
			_vertGridLineWidth = 0;
			_horzGridLineWidth = 0;
			foreach (TableCell cell in Cells)
				ResolveWidestGridLinesCheckStyle(cell.Style, true, ref _vertGridLineWidth, ref _horzGridLineWidth);
			foreach (UserCellGroup gr in UserCellGroups)
				ResolveWidestGridLinesCheckStyle(gr.Style, true, ref _vertGridLineWidth, ref _horzGridLineWidth);
			foreach (TableCol col in Cols)
				ResolveWidestGridLinesCheckStyle(col.Style, true, ref _vertGridLineWidth, ref _horzGridLineWidth);
			foreach (TableVectorGroup gr in ColGroups)
				ResolveWidestGridLinesCheckStyle(gr.Style, true, ref _vertGridLineWidth, ref _horzGridLineWidth);
			foreach (TableRow row in Rows)
				ResolveWidestGridLinesCheckStyle(row.Style, true, ref _vertGridLineWidth, ref _horzGridLineWidth);
			foreach (TableVectorGroup gr in RowGroups)
				ResolveWidestGridLinesCheckStyle(gr.Style, true, ref _vertGridLineWidth, ref _horzGridLineWidth);
			ResolveWidestGridLinesCheckStyle(RenderObject.Style, false, ref _vertGridLineWidth, ref _horzGridLineWidth);
		}

		/// <summary>
		/// Removes children whose cell rows are all absent from _rowsOrdinals; a child stays if any
		/// of its rows remains. The index advances only when nothing is removed.
		/// </summary>
		private void DeleteNotVisibleChildrenByRows()
		{
			int i = 0;
			while (i < Children.Count)
			{
				TableCell cell = Children[i].RenderObject.TableCellInt;
				int row = cell.Row;
				while (row <= cell.LastRow && IndexOfNumber(_rowsOrdinals, row) == -1)
					row++;
				if (row > cell.LastRow)
					Children.RemoveAt(i);
				else
					i++;
			}
		}

		/// <summary>
		/// Column counterpart of DeleteNotVisibleChildrenByRows.
		/// </summary>
		private void DeleteNotVisibleChildrenByCols()
		{
			int i = 0;
			while (i < Children.Count)
			{
				TableCell cell = Children[i].RenderObject.TableCellInt;
				int col = cell.Col;
				while (col <= cell.LastCol && IndexOfNumber(_colsOrdinals, col) == -1)
					col++;
				if (col > cell.LastCol)
					Children.RemoveAt(i);
				else
					i++;
			}
		}

		/// <summary>
		/// First sizing stage for one axis. If the dimension is known and vectors resolved, only
		/// the first vector is corrected and the known client size returned. Otherwise an explicit
		/// table size is resolved, then each vector sized: a leading absolute vector after a split
		/// keeps its size as Default; stretched vectors take their stretched size; Auto-sized ones
		/// start at zero and are counted as auto or fixed; the rest go through CalcLength. Vectors
		/// at zero or less are removed with their children; an empty axis adds a warning.
		/// </summary>
		private void PrepareVectors(RefDim dim, RefDim clientDim, bool vectorsResolved, TableResolvedInfo ri, LengthBase tableSize,
			TableVectorCollection vectors, bool isSplitMin, bool isSplitMax, bool hasRepeatedGridLinesMin, bool hasRepeatedGridLinesMax,
			TableResolvedInfo.StretchedVectorCollection svc, double gridLineWidth, ref int[] ordinals, ref double[] sizes,
			out VectorInfo[] info, out bool autoSize, ref double resolvedTableSize, out int autoVectorCount, out int fixedVectorCount)
		{
			if (ri.HasDim(dim) && vectorsResolved)
			{
				info = null;
				autoSize = false;
				autoVectorCount = 0;
				fixedVectorCount = 0;
				CorrectVectorSize(ri, dim, ordinals, sizes, isSplitMin, isSplitMax, hasRepeatedGridLinesMin, hasRepeatedGridLinesMax, gridLineWidth);
				resolvedTableSize = ri.GetDim(clientDim);
				return;
			}
			// autoSize means the table size is Auto and not already set; then the table size comes
			// from the vectors in ResolveNotAutoVectors.
			autoSize = !ri.HasDim(dim) && tableSize.IsAuto;
			if (!autoSize)
			{
				ResolveLength(dim, tableSize);
				resolvedTableSize = ri.GetDim(clientDim);
			}
			info = BuildVectorInfoArray(vectors, ordinals);
			if (sizes == null)
				sizes = new double[info.Length];
			fixedVectorCount = 0;
			autoVectorCount = 0;
			int count = info.Length;
			for (int i = 0; i < count; i++)
			{
				LengthBase size = info[i].Size;
				if (i == 0 && isSplitMin && size.IsAbs)
				{
					info[i].SizingMode = TableSizingModeEnum.Default;
					continue;
				}
				TableResolvedInfo.StretchedVector sv;
				if (svc != null && (sv = svc.Find(info[i].Ordinal)) != null)
				{
					info[i].SizingMode = TableSizingModeEnum.Default;
					sizes[i] = sv.StretchedSize;
					continue;
				}
				if (size.IsAuto)
				{
					sizes[i] = 0;
					if (info[i].SizingMode == TableSizingModeEnum.Auto)
						autoVectorCount++;
					else if (info[i].SizingMode == TableSizingModeEnum.Fixed)
						fixedVectorCount++;
					continue;
				}
				info[i].SizingMode = TableSizingModeEnum.Default;
				PageAreaBase pageArea;
				CalcLength(dim, size, true, out pageArea, out sizes[i]);
				if (FC.LEQ(sizes[i], 0))
				{
					// vectors with zero size are not shown
					Array.Copy(sizes, i + 1, sizes, i, sizes.Length - i - 1);
					Array.Copy(ordinals, i + 1, ordinals, i, ordinals.Length - i - 1);
					Array.Copy(info, i + 1, info, i, info.Length - i - 1);
					count--;
					i--;
				}
			}
			if (count != ordinals.Length)
			{
				Array.Resize(ref sizes, count);
				Array.Resize(ref ordinals, count);
				Array.Resize(ref info, count);
				if (object.ReferenceEquals(vectors, Rows))
					DeleteNotVisibleChildrenByRows();
				else
					DeleteNotVisibleChildrenByCols();
			}
			if (ordinals.Length <= 0)
			{
				Document.AddWarning(GenerateErrorEnum.ResolvingDimension, this, object.ReferenceEquals(vectors, Cols) ?
					Strings.RenderTableFragment.Errors.HasNoVisibleColumns : Strings.RenderTableFragment.Errors.HasNoVisibleRows);
				resolvedTableSize = 0;
			}
		}

		/// <summary>
		/// For a cell over ordinals firstVector to lastVector, finds its first present index, how
		/// many present vectors it spans and how many are Auto or Fixed, and raises maxSpanVectors.
		/// Example: rows 2..4 present only as 2 and 4, both Auto: span 2, auto count 2.
		/// </summary>
		private void GetCellParams(int[] ordinals, VectorInfo[] vectorsInfo, int firstVector, int lastVector, out int countAutoVectors,
			out int firstVectorIndex, out int spanVectors, out int fixedVectorCount, ref int maxSpanVectors)
		{
			countAutoVectors = 0;
			fixedVectorCount = 0;
			firstVectorIndex = FirstIndexOfNumbersRange(ordinals, firstVector, lastVector);
			int i = firstVectorIndex;
			for (; i < vectorsInfo.Length && vectorsInfo[i].Ordinal >= firstVector && vectorsInfo[i].Ordinal <= lastVector; i++)
			{
				if (vectorsInfo[i].SizingMode == TableSizingModeEnum.Auto)
					countAutoVectors++;
				else if (vectorsInfo[i].SizingMode == TableSizingModeEnum.Fixed)
					fixedVectorCount++;
			}
			spanVectors = i - firstVectorIndex;
			maxSpanVectors = Math.Max(maxSpanVectors, spanVectors);
		}

		/// <summary>
		/// Sets the child's size to the plain sum of its vector sizes, with no grid line deduction;
		/// used on the first axis of an Auto table before the other axis is auto-sized.
		/// </summary>
		private void SetChildSize(RenderFragment rf, int minOrdinal, int maxOrdinal, int[] ordinals, double[] sizes, RefDim sizeDim)
		{
			int indexFirst, indexLast;
			IndexesOfNumbersRange(ordinals, minOrdinal, maxOrdinal, out indexFirst, out indexLast);
			double size = 0.0;
			for (int i = indexFirst; i <= indexLast; i++)
				size += sizes[i];
			rf.RenderObject.ResolvedInfo.SetDim(sizeDim, size);
		}

		/// <summary>
		/// Sets the child's size to its vectors' sum less grid shares: a full line at the piece's
		/// first vector unless it is a split edge without repeated lines, half a line at inner
		/// starts and ends, and a full line at the last vector when that edge is unsplit or repeats
		/// lines and the cell ends on it. Example, width 1, a cell over the only two unsplit
		/// vectors of 11.5 each: 23 - 1 - 1 = 21.
		/// </summary>
		private void SetChildSize(RenderFragment rf, int minOrdinal, int maxOrdinal, int[] ordinals, double[] sizes,
			bool isSplitMin, bool isSplitMax, bool hasRepeatedGridLinesMin, bool hasRepeatedGridLinesMax, RefDim sizeDim, double gridLineWidth)
		{
			int indexFirst, indexLast;
			IndexesOfNumbersRange(ordinals, minOrdinal, maxOrdinal, out indexFirst, out indexLast);
			double size = 0.0;
			for (int i = indexFirst; i <= indexLast; i++)
				size += sizes[i];
			if (indexFirst == 0)
			{
				if (!isSplitMin || hasRepeatedGridLinesMin)
					size -= gridLineWidth;
			}
			else
				size -= gridLineWidth / 2;
			if (indexLast == ordinals.Length - 1)
			{
				if ((!isSplitMax || hasRepeatedGridLinesMax) && maxOrdinal == ordinals[indexLast])
					size -= gridLineWidth;
			}
			else
				size -= gridLineWidth / 2;
			rf.RenderObject.ResolvedInfo.SetDim(sizeDim, size);
		}

		/// <summary>
		/// Same shrinking as the sizing SetChildSize, also giving the cell's start: the coordinate
		/// of its first vector moved past a full or half line. Example, width 2, coords {0, 13,
		/// 25}, a cell on index 1 of two unsplit vectors: coord 14, size 12 - 1 - 2 = 9.
		/// </summary>
		private void SetChildDimensions(TableCell cell, RenderFragment rf, int minOrdinal, int maxOrdinal, int[] ordinals, double[] sizes, double[] coords,
			bool isSplitMin, bool isSplitMax, bool hasRepeatedGridLinesMin, bool hasRepeatedGridLinesMax, double gridLineWidth,
			ref double coord, ref double size)
		{
			int indexFirst, indexLast;
			IndexesOfNumbersRange(ordinals, minOrdinal, maxOrdinal, out indexFirst, out indexLast);
			coord = coords[indexFirst];
			size = coords[indexLast + 1] - coord;
			if (indexFirst == 0)
			{
				if (!isSplitMin || hasRepeatedGridLinesMin)
				{
					coord += gridLineWidth;
					size -= gridLineWidth;
				}
			}
			else
			{
				coord += gridLineWidth / 2;
				size -= gridLineWidth / 2;
			}
			if (indexLast == ordinals.Length - 1)
			{
				if ((!isSplitMax || hasRepeatedGridLinesMax) && maxOrdinal == ordinals[indexLast])
					size -= gridLineWidth;
			}
			else
				size -= gridLineWidth / 2;
		}

		/// <summary>
		/// Removes vectors sized zero or less from the parallel arrays, and from info when given,
		/// then drops children left without rows or columns; returns whether anything was removed.
		/// isVert selects rows.
		/// </summary>
		private bool DeleteZeroVectors(bool isVert, ref int[] ordinals, ref double[] sizes, ref VectorInfo[] info)
		{
			int count = sizes.Length;
			for (int i = 0; i < count; i++)
			{
				if (FC.LEQ(sizes[i], 0))
				{
					Array.Copy(sizes, i + 1, sizes, i, sizes.Length - i - 1);
					Array.Copy(ordinals, i + 1, ordinals, i, ordinals.Length - i - 1);
					if (info != null)
						Array.Copy(info, i + 1, info, i, info.Length - i - 1);
					count--;
					i--;
				}
			}
			if (count == sizes.Length)
				return false;

			Array.Resize(ref sizes, count);
			Array.Resize(ref ordinals, count);
			if (info != null)
				Array.Resize(ref info, count);
			if (isVert)
				DeleteNotVisibleChildrenByRows();
			else
				DeleteNotVisibleChildrenByCols();
			return true;
		}

		/// <summary>
		/// After auto sizing with a given table size, adds grid line space to auto vectors: a lone
		/// auto vector gains a full line per unsplit or repeated edge; inner auto vectors with
		/// content between the first and last gain a full line; the first and last gain half a
		/// line, or one and a half at an unsplit or repeated edge. Leading and trailing auto
		/// vectors still at zero are skipped. An Auto table is left alone here, as
		/// ResolveNotAutoVectors adds its line space.
		/// </summary>
		private void CorrectAutoVectors(bool autoSize, int[] ordinals, double[] sizes, VectorInfo[] info, bool isSplitMin, bool isSplitMax,
			bool hasRepeatedGridLinesMin, bool hasRepeatedGridLinesMax, double gridLineWidth)
		{
			if (autoSize || sizes.Length <= 0)
				return;
			if (sizes.Length == 1 && info[0].SizingMode == TableSizingModeEnum.Auto)
			{
				if (!isSplitMin || hasRepeatedGridLinesMin)
					sizes[0] += gridLineWidth;
				if (!isSplitMax || hasRepeatedGridLinesMax)
					sizes[0] += gridLineWidth;
				return;
			}
			int first = 0;
			while (first < sizes.Length && info[first].SizingMode == TableSizingModeEnum.Auto && FC.LEQ(sizes[first], 0))
				first++;
			int last = sizes.Length - 1;
			while (last >= 0 && info[last].SizingMode == TableSizingModeEnum.Auto && FC.LEQ(sizes[last], 0))
				last--;
			if (first >= sizes.Length || last < 0)
				return;
			for (int i = first + 1; i < last; i++)
			{
				if (info[i].SizingMode == TableSizingModeEnum.Auto && FC.G(sizes[i], 0))
					sizes[i] += gridLineWidth;
			}
			if (info[first].SizingMode == TableSizingModeEnum.Auto)
			{
				if (isSplitMin && !hasRepeatedGridLinesMin)
					sizes[first] += gridLineWidth / 2;
				else
					sizes[first] += gridLineWidth + gridLineWidth / 2;
			}
			if (info[last].SizingMode == TableSizingModeEnum.Auto)
			{
				if (isSplitMax && !hasRepeatedGridLinesMax)
					sizes[last] += gridLineWidth / 2;
				else
					sizes[last] += gridLineWidth + gridLineWidth / 2;
			}
		}

		/// <summary>
		/// Final sizing stage for one axis. For an Auto table it optionally sets children to raw
		/// sums, removes zero vectors, adds line space and returns the total in tableSize.
		/// Otherwise a size of zero or less clears the axis; Fixed vectors share what other vectors
		/// and edge half lines leave, or get zero if nothing is left; zero vectors go; and if the
		/// sum still differs from tableSize every size is scaled to match with a warning. Children
		/// then get sizes. Returns whether vectors changed.
		/// </summary>
		private bool ResolveNotAutoVectors(RefDim dim, ref int[] ordinals, ref double[] sizes, ref VectorInfo[] info,
			TableResolvedInfo.StretchedVectorCollection svc, int fixedVectorCount, bool autoSize, bool isSplitMin, bool isSplitMax,
			bool hasRepeatedGridLinesMin, bool hasRepeatedGridLinesMax, double gridLineWidth, bool setChildSize, ref double tableSize)
		{
			if (autoSize)
			{
				if (HasChildren && setChildSize)
				{
					if (dim == RefDim.Width)
					{
						foreach (RenderFragment rf in Children)
							SetChildSize(rf, rf.RenderObject.TableCellInt.Col, rf.RenderObject.TableCellInt.LastCol, _colsOrdinals, _colsSizes, dim);
					}
					else
					{
						foreach (RenderFragment rf in Children)
							SetChildSize(rf, rf.RenderObject.TableCellInt.Row, rf.RenderObject.TableCellInt.LastRow, _rowsOrdinals, _rowsSizes, dim);
					}
				}
				DeleteZeroVectors(dim == RefDim.Height, ref ordinals, ref sizes, ref info);
				tableSize = 0;
				if (sizes.Length > 0)
				{
					if (sizes.Length == 1)
					{
						if (!isSplitMin || hasRepeatedGridLinesMin)
							sizes[0] += gridLineWidth;
						if (!isSplitMax || hasRepeatedGridLinesMax)
							sizes[0] += gridLineWidth;
						tableSize = sizes[0];
					}
					else
					{
						// Auto table with several vectors: inner ones gain a full line, the ends
						// one and a half, or half on a split edge without repeated lines. Example,
						// width 2, sizes {10, 10, 10} unsplit: {13, 12, 13}, total 38.
						for (int i = 1; i < sizes.Length - 1; i++)
						{
							sizes[i] += gridLineWidth;
							tableSize += sizes[i];
						}
						if (isSplitMin && !hasRepeatedGridLinesMin)
							sizes[0] += gridLineWidth / 2;
						else
							sizes[0] += gridLineWidth + gridLineWidth / 2;
						if (isSplitMax && !hasRepeatedGridLinesMax)
							sizes[sizes.Length - 1] += gridLineWidth / 2;
						else
							sizes[sizes.Length - 1] += gridLineWidth + gridLineWidth / 2;
						tableSize += (sizes[0] + sizes[sizes.Length - 1]);
					}
				}
				return false;
			}

			if (FC.LEQ(tableSize, 0))
			{
				sizes = new double[0];
				ordinals = new int[0];
				if (info != null)
					info = new VectorInfo[0];
				if (dim == RefDim.Height)
					DeleteNotVisibleChildrenByRows();
				else
					DeleteNotVisibleChildrenByCols();
				return true;
			}

			if (fixedVectorCount > 0)
			{
				double notFixedSize = 0.0;
				for (int i = 0; i < sizes.Length; i++)
				{
					if (info[i].SizingMode != TableSizingModeEnum.Fixed && FC.G(sizes[i], 0))
						notFixedSize += sizes[i];
				}
				// Edge half lines are reserved only when the edge vector is Fixed, not stretched,
				// and its edge is unsplit or repeats lines.
				double minGridLineSize = 0.0;
				if ((!isSplitMin || hasRepeatedGridLinesMin) &&
					(svc == null || svc.Find(info[0].Ordinal) == null) &&
					info[0].SizingMode == TableSizingModeEnum.Fixed)
					minGridLineSize = gridLineWidth / 2;
				double maxGridLineSize = 0.0;
				if ((!isSplitMax || hasRepeatedGridLinesMax) &&
					(svc == null || svc.Find(info[info.Length - 1].Ordinal) == null) &&
					info[info.Length - 1].SizingMode == TableSizingModeEnum.Fixed)
					maxGridLineSize = gridLineWidth / 2;
				if (FC.G(notFixedSize + minGridLineSize + maxGridLineSize, tableSize))
				{
					// no space left for fixed vectors
					for (int i = 0; i < sizes.Length; i++)
					{
						if (info[i].SizingMode == TableSizingModeEnum.Fixed)
							sizes[i] = 0;
					}
				}
				else
				{
					// Example: tableSize 100, non-fixed sizes totalling 40, two Fixed vectors, no
					// edge halves: each Fixed vector gets 30.
					double fixedSize = (tableSize - notFixedSize - minGridLineSize - maxGridLineSize) / fixedVectorCount;
					for (int i = 0; i < info.Length; i++)
					{
						if (info[i].SizingMode != TableSizingModeEnum.Fixed)
							continue;
						sizes[i] = fixedSize;
						if (i == 0)
							sizes[i] += minGridLineSize;
						if (i == info.Length - 1)
							sizes[i] += maxGridLineSize;
					}
				}
			}

			bool changed = DeleteZeroVectors(dim == RefDim.Height, ref ordinals, ref sizes, ref info);
			double sizesSum = 0.0;
			for (int i = 0; i < sizes.Length; i++)
				sizesSum += sizes[i];
			// Example: sizes summing 80 for a tableSize of 100 are each multiplied by 1.25.
			if (!FC.EQ(sizesSum, tableSize))
			{
				for (int i = 0; i < sizes.Length; i++)
					sizes[i] *= tableSize / sizesSum;
				Document.AddWarning(GenerateErrorEnum.ResolvingDimension, this, dim == RefDim.Width ?
					Strings.RenderTableFragment.Errors.WidthOfTableNotEqualToTotalColumnWidth :
					Strings.RenderTableFragment.Errors.HeightOfTableNotEqualToTotalRowHeight);
				changed = true;
			}
			if (HasChildren && setChildSize)
			{
				if (dim == RefDim.Width)
				{
					foreach (RenderFragment rf in Children)
						SetChildSize(rf, rf.RenderObject.TableCellInt.Col, rf.RenderObject.TableCellInt.LastCol, _colsOrdinals, _colsSizes,
							SplitByLeftCol, SplitByRightCol, LeftColHasRepeatedGridLines, RightColHasRepeatedGridLines, dim, _vertGridLineWidth);
				}
				else
				{
					foreach (RenderFragment rf in Children)
						SetChildSize(rf, rf.RenderObject.TableCellInt.Row, rf.RenderObject.TableCellInt.LastRow, _rowsOrdinals, _rowsSizes,
							SplitByTopRow, SplitByBottomRow, TopRowHasRepeatedGridLines, BottomRowHasRepeatedGridLines, dim, _horzGridLineWidth);
				}
			}
			return changed;
		}

		/// <summary>
		/// Row binding of ResolveNotAutoVectors: row arrays, stretched rows, top and bottom split
		/// flags and the horizontal line width.
		/// </summary>
		private bool ResolveNotAutoRows(ref VectorInfo[] rowsInfo, int fixedRowCount, bool autoHeight, bool setChildSize, ref double tableHeight)
		{
			return ResolveNotAutoVectors(RefDim.Height, ref _rowsOrdinals, ref _rowsSizes, ref rowsInfo, RenderObject.ResolvedInfo.StretchedRows,
				fixedRowCount, autoHeight, SplitByTopRow, SplitByBottomRow, TopRowHasRepeatedGridLines, BottomRowHasRepeatedGridLines,
				_horzGridLineWidth, setChildSize, ref tableHeight);
		}

		/// <summary>
		/// Column binding of ResolveNotAutoVectors: column arrays, stretched columns, left and
		/// right split flags and the vertical line width.
		/// </summary>
		private bool ResolveNotAutoCols(ref VectorInfo[] colsInfo, int fixedColCount, bool autoWidth, bool setChildSize, ref double tableWidth)
		{
			return ResolveNotAutoVectors(RefDim.Width, ref _colsOrdinals, ref _colsSizes, ref colsInfo, RenderObject.ResolvedInfo.StretchedCols,
				fixedColCount, autoWidth, SplitByLeftCol, SplitByRightCol, LeftColHasRepeatedGridLines, RightColHasRepeatedGridLines,
				_vertGridLineWidth, setChildSize, ref tableWidth);
		}

		/// <summary>
		/// Sizes Auto rows from cell content. Each child on an Auto row is laid out, cells that do
		/// not grow counting as height 0; then cells are processed by span, one row first, so
		/// narrow cells set rows before spanning cells add to them. A cell taller than its rows
		/// raises each Auto row it covers to an equal share of what its other rows leave. Auto rows
		/// under cells that also span Fixed rows and were never raised become Fixed. Line space is
		/// added and ResolveNotAutoVectors finishes.
		/// </summary>
		private bool ResolveAutoRows(ref VectorInfo[] rowsInfo, ref int fixedRowCount, ref int autoRowCount, bool resetDimensionBeforeCalculate,
			bool autoHeight, bool setChildSize, ref double tableHeight)
		{
			if (HasChildren && _rowsOrdinals.Length > 0)
			{
				List<int> autoToFixed = new List<int>();
				CellInfo[] cells = new CellInfo[Children.Count];
				int maxSpanVectors = 1;
				for (int i = 0; i < Children.Count; i++)
				{
					RenderFragment rf = Children[i];
					cells[i].Cell = rf.RenderObject.TableCellInt;
					GetCellParams(_rowsOrdinals, rowsInfo, cells[i].Cell.Row, cells[i].Cell.LastRow, out cells[i].AutoVectorCount,
						out cells[i].FirstVectorIndex, out cells[i].SpanVectors, out cells[i].FixedVectorCount, ref maxSpanVectors);
					if (cells[i].AutoVectorCount <= 0)
						continue;
					// A cell set to Grow is laid out on its own, with its height reset first when
					// requested; any other cell contributes nothing to row height.
					if (cells[i].Cell.VertSplitBehavior != CellSplitBehaviorEnum.Grow)
						cells[i].Cell.RenderObject.ResolvedInfo.Height = 0;
					else
					{
						if (resetDimensionBeforeCalculate)
							cells[i].Cell.RenderObject.ResolvedInfo.ResetDim(RefDim.Height);
						rf.ResolveChildrenLayout();
					}
					if (cells[i].FixedVectorCount > 0)
					{
						for (int j = cells[i].FirstVectorIndex; j < rowsInfo.Length && rowsInfo[j].Ordinal >= cells[i].Cell.Row && rowsInfo[j].Ordinal <= cells[i].Cell.LastRow; j++)
						{
							if (rowsInfo[j].SizingMode == TableSizingModeEnum.Auto && autoToFixed.IndexOf(j) == -1)
								autoToFixed.Add(j);
						}
					}
				}
				for (int span = 1; span <= maxSpanVectors; span++)
				{
					for (int i = 0; i < cells.Length; i++)
					{
						// Cells also covering Fixed rows are left out, so their height does not
						// drive Auto rows.
						if (cells[i].SpanVectors != span || cells[i].AutoVectorCount <= 0 || cells[i].FixedVectorCount > 0)
							continue;
						double rangeSize = 0.0;
						double notAutoSize = 0.0;
						for (int j = cells[i].FirstVectorIndex; j < rowsInfo.Length && rowsInfo[j].Ordinal >= cells[i].Cell.Row && rowsInfo[j].Ordinal <= cells[i].Cell.LastRow; j++)
						{
							rangeSize += _rowsSizes[j];
							if (rowsInfo[j].SizingMode != TableSizingModeEnum.Auto)
								notAutoSize += _rowsSizes[j];
						}
						double cellHeight = cells[i].Cell.RenderObject.ResolvedInfo.Height;
						if (!FC.L(rangeSize, cellHeight))
							continue;
						// Example: cell height 50 over a Default row of 10 and two Auto rows at 5:
						// the share is (50 - 10) / 2 = 20, raising both Auto rows to 20.
						double autoRowSize = (cellHeight - notAutoSize) / cells[i].AutoVectorCount;
						for (int j = cells[i].FirstVectorIndex; j < rowsInfo.Length && rowsInfo[j].Ordinal <= cells[i].Cell.LastRow; j++)
						{
							if (rowsInfo[j].SizingMode == TableSizingModeEnum.Auto && FC.L(_rowsSizes[j], autoRowSize))
							{
								_rowsSizes[j] = autoRowSize;
								int index = autoToFixed.IndexOf(j);
								if (index != -1)
									autoToFixed.RemoveAt(index);
							}
						}
					}
				}
				for (int i = 0; i < autoToFixed.Count; i++)
				{
					rowsInfo[autoToFixed[i]].SizingMode = TableSizingModeEnum.Fixed;
					fixedRowCount++;
					autoRowCount--;
				}
				CorrectAutoVectors(autoHeight, _rowsOrdinals, _rowsSizes, rowsInfo, SplitByTopRow, SplitByBottomRow,
					TopRowHasRepeatedGridLines, BottomRowHasRepeatedGridLines, _horzGridLineWidth);
			}
			else
			{
				// Without children or rows, Auto rows become zero-size Default rows, which
				// ResolveNotAutoVectors then removes.
				for (int i = 0; i < _rowsOrdinals.Length; i++)
				{
					if (rowsInfo[i].SizingMode == TableSizingModeEnum.Auto)
					{
						_rowsSizes[i] = 0;
						rowsInfo[i].SizingMode = TableSizingModeEnum.Default;
					}
				}
			}
			return ResolveNotAutoVectors(RefDim.Height, ref _rowsOrdinals, ref _rowsSizes, ref rowsInfo, RenderObject.ResolvedInfo.StretchedRows,
				fixedRowCount, autoHeight, SplitByTopRow, SplitByBottomRow, TopRowHasRepeatedGridLines, BottomRowHasRepeatedGridLines,
				_horzGridLineWidth, setChildSize, ref tableHeight);
		}

		/// <summary>
		/// Column counterpart of ResolveAutoRows, using widths and HorzSplitBehavior.
		/// </summary>
		private bool ResolveAutoCols(ref VectorInfo[] colsInfo, ref int fixedColCount, ref int autoColCount, bool resetDimensionBeforeCalculate,
			bool autoWidth, bool setChildSize, ref double tableWidth)
		{
			if (HasChildren && _colsOrdinals.Length > 0)
			{
				List<int> autoToFixed = new List<int>();
				CellInfo[] cells = new CellInfo[Children.Count];
				int maxSpanVectors = 1;
				for (int i = 0; i < Children.Count; i++)
				{
					RenderFragment rf = Children[i];
					cells[i].Cell = rf.RenderObject.TableCellInt;
					GetCellParams(_colsOrdinals, colsInfo, cells[i].Cell.Col, cells[i].Cell.LastCol, out cells[i].AutoVectorCount,
						out cells[i].FirstVectorIndex, out cells[i].SpanVectors, out cells[i].FixedVectorCount, ref maxSpanVectors);
					if (cells[i].AutoVectorCount <= 0)
						continue;
					if (cells[i].Cell.HorzSplitBehavior != CellSplitBehaviorEnum.Grow)
						cells[i].Cell.RenderObject.ResolvedInfo.Width = 0;
					else
					{
						if (resetDimensionBeforeCalculate)
							cells[i].Cell.RenderObject.ResolvedInfo.ResetDim(RefDim.Width);
						rf.ResolveChildrenLayout();
					}
					if (cells[i].FixedVectorCount > 0)
					{
						for (int j = cells[i].FirstVectorIndex; j < colsInfo.Length && colsInfo[j].Ordinal >= cells[i].Cell.Col && colsInfo[j].Ordinal <= cells[i].Cell.LastCol; j++)
						{
							if (colsInfo[j].SizingMode == TableSizingModeEnum.Auto && autoToFixed.IndexOf(j) == -1)
								autoToFixed.Add(j);
						}
					}
				}
				for (int span = 1; span <= maxSpanVectors; span++)
				{
					for (int i = 0; i < cells.Length; i++)
					{
						if (cells[i].SpanVectors != span || cells[i].AutoVectorCount <= 0 || cells[i].FixedVectorCount > 0)
							continue;
						double rangeSize = 0.0;
						double notAutoSize = 0.0;
						for (int j = cells[i].FirstVectorIndex; j < colsInfo.Length && colsInfo[j].Ordinal >= cells[i].Cell.Col && colsInfo[j].Ordinal <= cells[i].Cell.LastCol; j++)
						{
							rangeSize += _colsSizes[j];
							if (colsInfo[j].SizingMode != TableSizingModeEnum.Auto)
								notAutoSize += _colsSizes[j];
						}
						double cellWidth = cells[i].Cell.RenderObject.ResolvedInfo.Width;
						if (!FC.L(rangeSize, cellWidth))
							continue;
						double autoColSize = (cellWidth - notAutoSize) / cells[i].AutoVectorCount;
						for (int j = cells[i].FirstVectorIndex; j < colsInfo.Length && colsInfo[j].Ordinal <= cells[i].Cell.LastCol; j++)
						{
							if (colsInfo[j].SizingMode == TableSizingModeEnum.Auto && FC.L(_colsSizes[j], autoColSize))
							{
								_colsSizes[j] = autoColSize;
								int index = autoToFixed.IndexOf(j);
								if (index != -1)
									autoToFixed.RemoveAt(index);
							}
						}
					}
				}
				for (int i = 0; i < autoToFixed.Count; i++)
				{
					colsInfo[autoToFixed[i]].SizingMode = TableSizingModeEnum.Fixed;
					fixedColCount++;
					autoColCount--;
				}
				CorrectAutoVectors(autoWidth, _colsOrdinals, _colsSizes, colsInfo, SplitByLeftCol, SplitByRightCol,
					LeftColHasRepeatedGridLines, RightColHasRepeatedGridLines, _vertGridLineWidth);
			}
			else
			{
				for (int i = 0; i < _colsOrdinals.Length; i++)
				{
					if (colsInfo[i].SizingMode == TableSizingModeEnum.Auto)
					{
						_colsSizes[i] = 0;
						colsInfo[i].SizingMode = TableSizingModeEnum.Default;
					}
				}
			}
			return ResolveNotAutoVectors(RefDim.Width, ref _colsOrdinals, ref _colsSizes, ref colsInfo, RenderObject.ResolvedInfo.StretchedCols,
				fixedColCount, autoWidth, SplitByLeftCol, SplitByRightCol, LeftColHasRepeatedGridLines, RightColHasRepeatedGridLines,
				_vertGridLineWidth, setChildSize, ref tableWidth);
		}

		/// <summary>
		/// Switches every vector in oldSizingMode to newSizingMode and keeps the counters in step:
		/// per vector changed, +1 to the new mode's counter and -1 to the old one's.
		/// </summary>
		private void ChangeSizingMode(VectorInfo[] info, TableSizingModeEnum oldSizingMode, TableSizingModeEnum newSizingMode, ref int fixedCount, ref int autoCount)
		{
			int fixedIncrement = newSizingMode == TableSizingModeEnum.Fixed ? 1 : (oldSizingMode == TableSizingModeEnum.Fixed ? -1 : 0);
			int autoIncrement = newSizingMode == TableSizingModeEnum.Auto ? 1 : (oldSizingMode == TableSizingModeEnum.Auto ? -1 : 0);
			for (int i = 0; i < info.Length; i++)
			{
				if (info[i].SizingMode != oldSizingMode)
					continue;
				info[i].SizingMode = newSizingMode;
				fixedCount += fixedIncrement;
				autoCount += autoIncrement;
			}
		}

		/// <summary>
		/// Sizes columns and rows. After both axes are prepared, sizing modes are made consistent:
		/// an Auto table turns Fixed vectors Auto with a warning; a sized table with Auto but no
		/// Fixed vectors turns them Fixed; if both axes mix Fixed and Auto, columns become all
		/// Fixed. The branches then choose which axis goes first, and only that first axis sets
		/// child sizes, which the other axis's auto sizing reads. VectorsResolving guards
		/// CalcLength and is cleared in finally.
		/// </summary>
		private void ResolveVectors(LengthBase width, LengthBase height, ref double widthFragment, ref double heightFragment)
		{
			TableResolvedInfo ri = RenderObject.ResolvedInfo;
			ri.VectorsResolving = true;
			try
			{
				VectorInfo[] colsInfo, rowsInfo;
				bool autoWidth, autoHeight;
				int autoRowCount, autoColCount, fixedRowCount, fixedColCount;
				PrepareVectors(RefDim.Width, RefDim.ChildRight, ri.ColsResolved, ri, width, Cols, SplitByLeftCol, SplitByRightCol,
					LeftColHasRepeatedGridLines, RightColHasRepeatedGridLines, ri.StretchedCols, _vertGridLineWidth,
					ref _colsOrdinals, ref _colsSizes, out colsInfo, out autoWidth, ref widthFragment, out autoColCount, out fixedColCount);
				PrepareVectors(RefDim.Height, RefDim.ChildBottom, ri.RowsResolved, ri, height, Rows, SplitByTopRow, SplitByBottomRow,
					TopRowHasRepeatedGridLines, BottomRowHasRepeatedGridLines, ri.StretchedRows, _horzGridLineWidth,
					ref _rowsOrdinals, ref _rowsSizes, out rowsInfo, out autoHeight, ref heightFragment, out autoRowCount, out fixedRowCount);

				if (autoWidth)
				{
					if (fixedColCount > 0)
					{
						Document.AddWarning(GenerateErrorEnum.ResolvingDimension, this, Strings.RenderTableFragment.Errors.FixedColumnsWithAutoWidth);
						ChangeSizingMode(colsInfo, TableSizingModeEnum.Fixed, TableSizingModeEnum.Auto, ref fixedColCount, ref autoColCount);
					}
				}
				else if (autoColCount > 0 && fixedColCount <= 0)
					ChangeSizingMode(colsInfo, TableSizingModeEnum.Auto, TableSizingModeEnum.Fixed, ref fixedColCount, ref autoColCount);

				if (autoHeight)
				{
					if (fixedRowCount > 0)
					{
						Document.AddWarning(GenerateErrorEnum.ResolvingDimension, this, Strings.RenderTableFragment.Errors.FixedRowsWithAutoHeight);
						ChangeSizingMode(rowsInfo, TableSizingModeEnum.Fixed, TableSizingModeEnum.Auto, ref fixedRowCount, ref autoRowCount);
					}
				}
				else if (autoRowCount > 0 && fixedRowCount <= 0)
					ChangeSizingMode(rowsInfo, TableSizingModeEnum.Auto, TableSizingModeEnum.Fixed, ref fixedRowCount, ref autoRowCount);

				if (fixedRowCount > 0 && autoRowCount > 0 && fixedColCount > 0 && autoColCount > 0)
				{
					Document.AddWarning(GenerateErrorEnum.ResolvingDimension, this, Strings.RenderTableFragment.Errors.FixedAndAutoRowsAndColumnsColumnsToFixed);
					ChangeSizingMode(colsInfo, TableSizingModeEnum.Auto, TableSizingModeEnum.Fixed, ref fixedColCount, ref autoColCount);
				}

				if (autoColCount <= 0 && autoRowCount <= 0)
				{
					ResolveNotAutoCols(ref colsInfo, fixedColCount, autoWidth, true, ref widthFragment);
					ResolveNotAutoRows(ref rowsInfo, fixedRowCount, autoHeight, false, ref heightFragment);
				}
				else if (autoColCount <= 0 && autoRowCount > 0)
				{
					ResolveNotAutoCols(ref colsInfo, fixedColCount, autoWidth, true, ref widthFragment);
					ResolveAutoRows(ref rowsInfo, ref fixedRowCount, ref autoRowCount, false, autoHeight, false, ref heightFragment);
				}
				else if (autoColCount > 0 && autoRowCount <= 0)
				{
					ResolveNotAutoRows(ref rowsInfo, fixedRowCount, autoHeight, true, ref heightFragment);
					ResolveAutoCols(ref colsInfo, ref fixedColCount, ref autoColCount, false, autoWidth, false, ref widthFragment);
				}
				else if (fixedRowCount <= 0 && fixedColCount <= 0)
				{
					// With both table sizes Auto, rows go first only if every column is Auto;
					// otherwise rows go first exactly when the height is Auto.
					bool rowsFirst;
					if (autoHeight && autoWidth)
						rowsFirst = autoColCount >= colsInfo.Length;
					else
						rowsFirst = autoHeight;
					if (rowsFirst)
					{
						ResolveAutoRows(ref rowsInfo, ref fixedRowCount, ref autoRowCount, false, autoHeight, true, ref heightFragment);
						ResolveAutoCols(ref colsInfo, ref fixedColCount, ref autoColCount, false, autoWidth, false, ref widthFragment);
					}
					else
					{
						ResolveAutoCols(ref colsInfo, ref fixedColCount, ref autoColCount, false, autoWidth, true, ref widthFragment);
						ResolveAutoRows(ref rowsInfo, ref fixedRowCount, ref autoRowCount, false, autoHeight, false, ref heightFragment);
					}
				}
				else if (fixedRowCount > 0 && fixedColCount <= 0)
				{
					ResolveAutoRows(ref rowsInfo, ref fixedRowCount, ref autoRowCount, false, autoHeight, true, ref heightFragment);
					ResolveAutoCols(ref colsInfo, ref fixedColCount, ref autoColCount, false, autoWidth, false, ref widthFragment);
				}
				else if (fixedRowCount <= 0 && fixedColCount > 0)
				{
					ResolveAutoCols(ref colsInfo, ref fixedColCount, ref autoColCount, false, autoWidth, true, ref widthFragment);
					ResolveAutoRows(ref rowsInfo, ref fixedRowCount, ref autoRowCount, false, autoHeight, false, ref heightFragment);
				}
			}
			finally
			{
				ri.VectorsResolving = false;
			}
		}

		/// <summary>
		/// Offset and extent of a column range in this piece, as sums of sizes with grid shares
		/// included; false when none of the columns is present.
		/// </summary>
		internal bool GetColRangePosition(int colOrdinal, int colCount, ref double x, ref double size)
		{
			int indexFirst, indexLast;
			IndexesOfNumbersRange(_colsOrdinals, colOrdinal, colOrdinal + colCount - 1, out indexFirst, out indexLast);
			if (indexFirst == -1 || indexLast == -1)
				return false;
			int i = 0;
			x = 0.0;
			for (; i < indexFirst; i++)
				x += _colsSizes[i];
			size = 0.0;
			for (; i <= indexLast; i++)
				size += _colsSizes[i];
			return true;
		}

		/// <summary>
		/// Row counterpart of GetColRangePosition.
		/// </summary>
		internal bool GetRowRangePosition(int rowOrdinal, int rowCount, ref double y, ref double size)
		{
			int indexFirst, indexLast;
			IndexesOfNumbersRange(_rowsOrdinals, rowOrdinal, rowOrdinal + rowCount - 1, out indexFirst, out indexLast);
			if (indexFirst == -1 || indexLast == -1)
				return false;
			int i = 0;
			y = 0.0;
			for (; i < indexFirst; i++)
				y += _rowsSizes[i];
			size = 0.0;
			for (; i <= indexLast; i++)
				size += _rowsSizes[i];
			return true;
		}

		/// <summary>
		/// Bounds of a cell range in this piece in the same units; false when any of its four edges
		/// has no present vector.
		/// </summary>
		internal bool GetCellRangeBounds(int colOrdinal, int rowOrdinal, int colCount, int rowCount, ref RectangleD bounds)
		{
			int leftIndex, topIndex, rightIndex, bottomIndex;
			IndexesOfRectangle(new Rectangle(colOrdinal, rowOrdinal, colCount, rowCount), out leftIndex, out topIndex, out rightIndex, out bottomIndex);
			if (leftIndex == -1 || rightIndex == -1 || topIndex == -1 || bottomIndex == -1)
				return false;
			bounds = RectangleD.Empty;
			int i = 0;
			for (; i < topIndex; i++)
				bounds.Y += _rowsSizes[i];
			for (; i <= bottomIndex; i++)
				bounds.Height += _rowsSizes[i];
			for (i = 0; i < leftIndex; i++)
				bounds.X += _colsSizes[i];
			for (; i <= rightIndex; i++)
				bounds.Width += _colsSizes[i];
			return true;
		}

		/// <summary>
		/// Per-draw snapshot of pixel geometry: vector pixel coordinates and sizes, the grid line
		/// map, visible cells, pixel line widths and fill bounds. The Get...Rectangle helpers
		/// return fill rectangles that use the fill bounds at the piece's outer edges and vector
		/// coordinates inside.
		/// </summary>
		private class RenderInfo
		{
			public RenderTableFragment Fragment;
			public Rectangle DrawRectangle;
			public float DpiX, DpiY;
			public int[] RowCoords, RowSizes, ColCoords, ColSizes;
			public GridLineMap GridLineMap;
			public List<CellDrawInfo> VisibleCells;
			public double HorzLineWidth, VertLineWidth;
			public int LeftFillCoord, TopFillCoord, RightFillCoord, BottomFillCoord;

			public int HorzGridLineWidthPx
			{
				get
				{
					// Line widths are rounded to whole pixels for all integer drawing math.
					return (int)Math.Round(HorzLineWidth);
				}
			}

			public int VertGridLineWidthPx
			{
				get
				{
					return (int)Math.Round(VertLineWidth);
				}
			}

			public RenderInfo(RenderTableFragment rtf, Rectangle drawRect, float dpiX, float dpiY)
			{
				Fragment = rtf;
				DrawRectangle = drawRect;
				DpiX = dpiX;
				DpiY = dpiY;
				// Pixel coordinates are computed first because CalcFillCoords reads them.
				rtf.CalculatePixelSizes(dpiX, dpiY, drawRect, out RowCoords, out RowSizes, out ColCoords, out ColSizes);
				rtf.BuildDrawInfo(dpiX, dpiY, out GridLineMap, out VisibleCells);
				rtf.GetGridLineWidths(dpiX, dpiY, out HorzLineWidth, out VertLineWidth);
				rtf.CalcFillCoords(RowCoords, ColCoords, (int)Math.Round(HorzLineWidth), (int)Math.Round(VertLineWidth), out LeftFillCoord, out TopFillCoord, out RightFillCoord, out BottomFillCoord);
			}

			public Rectangle GetRowRectangle(int rowIndex)
			{
				int top = (rowIndex == 0 ? TopFillCoord : RowCoords[rowIndex]);
				Rectangle r = new Rectangle(
					LeftFillCoord,
					top,
					RightFillCoord - LeftFillCoord,
					(rowIndex + 1 == Fragment.RowsOrdinals.Length ? BottomFillCoord : RowCoords[rowIndex + 1]) - top
					);
				return r;
			}

			public Rectangle GetColRectangle(int colIndex)
			{
				int left = (colIndex == 0 ? LeftFillCoord : ColCoords[colIndex]);
				Rectangle r = new Rectangle(
					left,
					TopFillCoord,
					(colIndex + 1 == Fragment.ColsOrdinals.Length ? RightFillCoord : ColCoords[colIndex + 1]) - left,
					BottomFillCoord - TopFillCoord
					);
				return r;
			}

			public Rectangle GetRowGroupRectangle(GroupInfo group)
			{
				int top = (group.FirstIndex == 0 ? TopFillCoord : RowCoords[group.FirstIndex]);
				Rectangle r = new Rectangle(
					LeftFillCoord,
					top,
					RightFillCoord - LeftFillCoord,
					(group.LastIndex + 1 == Fragment.RowsOrdinals.Length ? BottomFillCoord : RowCoords[group.LastIndex + 1]) - top
					);
				return r;
			}

			public Rectangle GetColGroupRectangle(GroupInfo group)
			{
				int left = (group.FirstIndex == 0 ? LeftFillCoord : ColCoords[group.FirstIndex]);
				Rectangle r = new Rectangle(
					left,
					TopFillCoord,
					(group.LastIndex + 1 == Fragment.ColsOrdinals.Length ? RightFillCoord : ColCoords[group.LastIndex + 1]) - left,
					BottomFillCoord - TopFillCoord
					);
				return r;
			}

			/// <summary>
			/// Right and Bottom are bumped to exclusive bounds on a copy; CellDrawInfo is a struct,
			/// so the list entry is unchanged.
			/// </summary>
			public Rectangle GetCellRectangle(int visibleCellIndex)
			{
				CellDrawInfo cdi = VisibleCells[visibleCellIndex];
				cdi.Right++;
				cdi.Bottom++;
				int startx = (cdi.Left == 0 ? LeftFillCoord : ColCoords[cdi.Left]);
				int starty = (cdi.Top == 0 ? TopFillCoord : RowCoords[cdi.Top]);
				Rectangle r = new Rectangle(
					startx,
					starty,
					(cdi.Right == Fragment.ColsOrdinals.Length ? RightFillCoord : ColCoords[cdi.Right]) - startx,
					(cdi.Bottom == Fragment.RowsOrdinals.Length ? BottomFillCoord : RowCoords[cdi.Bottom]) - starty
					);
				return r;
			}

			public List<Rectangle> GetUserCellGroupRectangles(UserCellGroup group)
			{
				List<Rectangle> rx = new List<Rectangle>(group.Ranges.Length);
				for (int i = 0; i < group.Ranges.Length; i++)
				{
					int l, t, r, b;
					Fragment.IndexesOfRectangle(group.Ranges[i], out l, out t, out r, out b);
					if (l == -1 || t == -1 || r == -1 || b == -1)
						continue;
					r++;
					b++;
					int startx = (l == 0 ? LeftFillCoord : ColCoords[l]);
					int starty = (t == 0 ? TopFillCoord : RowCoords[t]);
					rx.Add(new Rectangle(
						startx,
						starty,
						(r == Fragment.ColsOrdinals.Length ? RightFillCoord : ColCoords[r]) - startx,
						(b == Fragment.RowsOrdinals.Length ? BottomFillCoord : RowCoords[b]) - starty
						));
				}
				return rx;
			}
		}

		/// <summary>
		/// Index range of a group in this piece; BeforeIndex and AfterIndex widen it by
		/// MinVectorsBefore and MinVectorsAfter and can fall outside the array, for example
		/// FirstIndex 1 with MinVectorsBefore 3 gives -2.
		/// </summary>
		private class GroupInfo
		{
			public int FirstIndex, LastIndex;
			public TableVectorGroup Group;

			public GroupInfo(TableVectorGroup group, int firstIndex, int lastIndex)
			{
				Group = group;
				FirstIndex = firstIndex;
				LastIndex = lastIndex;
			}

			public int BeforeIndex
			{
				get
				{
					return FirstIndex - Group.MinVectorsBefore;
				}
			}

			public int AfterIndex
			{
				get
				{
					return LastIndex + Group.MinVectorsAfter;
				}
			}
		}

		/// <summary>
		/// Per-vector sizing state during resolution; Size is Auto for an ordinal with no
		/// TableVector.
		/// </summary>
		private struct VectorInfo
		{
			public int Ordinal;
			public TableSizingModeEnum SizingMode;
			public TableVector Vector;

			public LengthBase Size
			{
				get
				{
					if (Vector != null)
						return Vector.Size.AsUnit;
					else
						return LengthBase.Auto;
				}
			}
		}

		/// <summary>
		/// Drawing callbacks taking an opaque cookie, so DrawTableFragment can draw onto whatever
		/// target the delegates handle.
		/// </summary>
		internal delegate void DrawCellDelegate(object cookie, RenderFragment rf, Rectangle drawRc, Rectangle clipRc, bool renderInputControls, bool renderChildren);
		internal delegate void DrawLineDelegate(object cookie, Point p1, Point p2, LineDef lineDef, float penWidth);
		internal delegate void DrawRectangleDelegate(object cookie, Rectangle rc, LineDef lineDef, float penWidth);
		internal delegate void FillRectangleDelegate(object cookie, Rectangle rc, Style style, C1.FenleVel.Scripting.IScriptContext context);
		/// <summary>
		/// Sources in precedence order: a higher value overrides lower ones in a GridLineStack and
		/// forms the high byte of GridLine.Rank. Max sizes the stack array; None marks an empty
		/// stack.
		/// </summary>
		private enum GridLineSourceEnum : byte
		{
			Table = 0,
			RowGroup = 1,
			Row = 2,
			ColGroup = 3,
			Col = 4,
			UserCellGroup = 5,
			Cell = 6,
			Max = 6,
			None = 7
		}

		/// <summary>
		/// Type forms the low bits of Rank, so an Around line outranks an Inside line of the same
		/// source.
		/// </summary>
		private enum GridLineTypeEnum : byte
		{
			Inside = 0,
			Around = 1
		}

		/// <summary>
		/// HorzLines is indexed [column, row boundary] with one more boundary than rows; VertLines
		/// is [column boundary, row]. The Get...Line helpers return the shown line of the crossing
		/// segment on each side of a grid node, or null beyond the edge.
		/// </summary>
		private class GridLineMap
		{
			public GridLineStack[,] HorzLines, VertLines;

			public GridLineMap(int widthInColumns, int heightInRows)
			{
				HorzLines = new GridLineStack[widthInColumns, heightInRows + 1];
				VertLines = new GridLineStack[widthInColumns + 1, heightInRows];
				for (int x = 0; x <= widthInColumns; x++)
					for (int y = 0; y <= heightInRows; y++)
					{
						if (x < widthInColumns)
							GridLineStack.Initialize(ref HorzLines[x, y]);
						if (y < heightInRows)
							GridLineStack.Initialize(ref VertLines[x, y]);
					}
			}

			public GridLine GetLeftLine(int col, int row)
			{
				if (col == 0)
					return null;
				return HorzLines[col - 1, row].TopLine;
			}

			public GridLine GetRightLine(int col, int row)
			{
				if (col >= HorzLines.GetLength(0))
					return null;
				return HorzLines[col, row].TopLine;
			}

			public GridLine GetTopLine(int col, int row)
			{
				if (row == 0)
					return null;
				return VertLines[col, row - 1].TopLine;
			}

			public GridLine GetBottomLine(int col, int row)
			{
				if (row >= VertLines.GetLength(1))
					return null;
				return VertLines[col, row].TopLine;
			}
		}

		/// <summary>
		/// Per-segment stack holding at most one line per source; TopSource tracks the highest
		/// source set, whose line is the one shown. IsUnderSpan hides the segment entirely.
		/// </summary>
		private struct GridLineStack
		{
			public GridLine[] Lines;
			public bool IsUnderSpan;
			public GridLineSourceEnum TopSource;

			public static void Initialize(ref GridLineStack item)
			{
				item.Lines = new GridLine[(int)GridLineSourceEnum.Max + 1];
				item.IsUnderSpan = false;
				item.TopSource = GridLineSourceEnum.None;
			}

			/// <summary>
			/// True only for the top source's line, with positive width, not yet drawn, on a
			/// segment not under a span.
			/// </summary>
			public bool IsLineMustDrawn(GridLineSourceEnum source)
			{
				if (IsUnderSpan)
					return false;
				if (source != TopSource)
					return false;
				if (this[source].Width <= 0)
					return false;
				return (!this[source].IsDrawn);
			}

			public bool IsLineVisible(GridLine line)
			{
				if (IsUnderSpan)
					return false;
				if (TopSource != line.Source)
					return false;
				return TopLine.IsStyleEqual(line);
			}

			public bool HasDrawnAndNoSolid()
			{
				for (int i = 0; i < Lines.Length; i++)
				{
					if (Lines[i] != null && Lines[i].IsDrawn && !Lines[i].IsSolid())
						return true;
				}
				return false;
			}

			public bool IsLineVisibleAndNotDrawn(GridLine line)
			{
				if (IsUnderSpan)
					return false;
				if (TopSource != line.Source)
					return false;
				if (TopLine.IsDrawn)
					return false;
				return TopLine.IsStyleEqual(line);
			}

			/// <summary>
			/// Whether this line may be drawn across the segment: with the same source as the top,
			/// the styles match, or the top line is solid, at least as wide and higher ranked; with
			/// another source, some higher source here holds a solid line at least as wide.
			/// </summary>
			public bool IsLineCanBeDrawn(GridLine line)
			{
				if (IsUnderSpan)
					return false;
				if (line.Source == TopSource)
				{
					GridLine tl = TopLine;
					return tl.IsStyleEqual(line) || (tl.Width >= line.Width && tl.IsSolid() && tl.Rank > line.Rank);
				}
				for (int i = (int)line.Source + 1; i <= (int)GridLineSourceEnum.Max; i++)
				{
					if (Lines[i] != null && Lines[i].IsSolid() && Lines[i].Width >= line.Width)
						return true;
				}
				return false;
			}

			public void SetIsDrawn(GridLineSourceEnum source, bool value)
			{
				if (this[source] == null)
					return;
				this[source].IsDrawn = value;
			}

			public GridLine this[GridLineSourceEnum index]
			{
				get
				{
					return Lines[(int)index];
				}
				set
				{
					// Setting a source raises TopSource when it is higher or equal; a lower source
					// is stored but stays hidden.
					if ((TopSource == GridLineSourceEnum.None) || (index >= TopSource)) TopSource = index;
					Lines[(int)index] = value;
				}
			}

			public GridLine TopLine
			{
				get
				{
					if (TopSource == GridLineSourceEnum.None)
						return null;
					return this[TopSource];
				}
			}
		}

		private class GridLine
		{
			public int Width;
			public LineDef LineDef;
			public GridLineSourceEnum Source;
			public GridLineTypeEnum Type;
			public bool IsDrawn;

			public GridLine(int width, LineDef lineDef, GridLineSourceEnum source, GridLineTypeEnum type)
			{
				Width = width;
				LineDef = lineDef;
				Source = source;
				Type = type;
			}

			/// <summary>
			/// Counts as solid for a Solid dash style, a Custom style without a pattern, or any
			/// style with a non-empty back color.
			/// </summary>
			public bool IsSolid()
			{
				if (LineDef.DashStyle != DashStyle.Solid && 
					(LineDef.DashStyle != DashStyle.Custom || LineDef.DashPattern != null) && 
					GraphicsUtils.IsColorEmpty(LineDef.BackColor))
					return false;
				return true;
			}

			/// <summary>
			/// Lines match on width, both colors, dash style and dash pattern; source and type are
			/// ignored.
			/// </summary>
			public bool IsStyleEqual(GridLine other)
			{
				return other.Width == Width && other.LineDef.Color == LineDef.Color && other.LineDef.BackColor == LineDef.BackColor && other.LineDef.DashStyle == LineDef.DashStyle && Utils.IsArraysEqual(other.LineDef.DashPattern, LineDef.DashPattern);
			}

			public int Rank
			{
				get
				{
					// Example: a Cell Around line ranks (6 << 8) | 1 = 1537, above any Col line at
					// 1024 or 1025.
					return ((int)Source << 8) | (int)Type;
				}
			}
		}

		/// <summary>
		/// Inclusive index range of a visible cell in this piece.
		/// </summary>
		private struct CellDrawInfo
		{
			public int Left, Right, Top, Bottom;
			public TableCell Cell;
		}

		/// <summary>
		/// Per-child data for auto sizing, filled by GetCellParams.
		/// </summary>
		private struct CellInfo
		{
			public TableCell Cell;
			public int FirstVectorIndex;
			public int SpanVectors;
			public int AutoVectorCount, FixedVectorCount;
		}
		#region internal interface
		internal int[] ColsOrdinals
		{
			get { return _colsOrdinals; }
			// The setter replaces only the ordinals; sizes have no setter, so the arrays stay
			// parallel only if the new array keeps the same length.
			set { _colsOrdinals = value; }
		}

		internal int[] RowsOrdinals
		{
			get { return _rowsOrdinals; }
			set { _rowsOrdinals = value; }
		}

		internal double[] ColsSizes
		{
			get { return _colsSizes; }
		}

		internal double[] RowsSizes
		{
			get { return _rowsSizes; }
		}

		internal TableRowCollection Rows
		{
			get { return RenderObject.Rows; }
		}

		internal TableColCollection Cols
		{
			get { return RenderObject.Cols; }
		}

		internal TableCellCollection Cells
		{
			get { return RenderObject.Cells; }
		}

		internal TableVectorGroupCollection RowGroups
		{
			get { return RenderObject.RowGroups; }
		}

		internal TableVectorGroupCollection ColGroups
		{
			get { return RenderObject.ColGroups; }
		}

		internal UserCellGroupCollection UserCellGroups
		{
            get { return RenderObject.UserCellGroups; }
		}

		/// <summary>
		/// Flags in the base bit set: SplitBy... marks an edge of this piece made by a split rather
		/// than the table edge, and ...HasRepeatedGridLines marks that such an edge still reserves
		/// and draws a grid line.
		/// </summary>
		internal bool SplitByTopRow
		{
			get { return GetFlag(c_flgSplitByTopRow); }
			set { SetFlag(c_flgSplitByTopRow, value); }
		}

		internal bool SplitByBottomRow
		{
			get { return GetFlag(c_flgSplitByBottomRow); }
			set { SetFlag(c_flgSplitByBottomRow, value); }
		}

		internal bool SplitByLeftCol
		{
			get { return GetFlag(c_flgSplitByLeftCol); }
			set { SetFlag(c_flgSplitByLeftCol, value); }
		}

		internal bool SplitByRightCol
		{
			get { return GetFlag(c_flgSplitByRightCol); }
			set { SetFlag(c_flgSplitByRightCol, value); }
		}

		internal bool TopRowHasRepeatedGridLines
		{
			get { return GetFlag(c_flgTopRowHasRepeatedGridLines); }
			set { SetFlag(c_flgTopRowHasRepeatedGridLines, value); }
		}

		internal bool BottomRowHasRepeatedGridLines
		{
			get { return GetFlag(c_flgBottomRowHasRepeatedGridLines); }
			set { SetFlag(c_flgBottomRowHasRepeatedGridLines, value); }
		}

		internal bool LeftColHasRepeatedGridLines
		{
			get { return GetFlag(c_flgLeftColHasRepeatedGridLines); }
			set { SetFlag(c_flgLeftColHasRepeatedGridLines, value); }
		}

		internal bool RightColHasRepeatedGridLines
		{
			get { return GetFlag(c_flgRightColHasRepeatedGridLines); }
			set { SetFlag(c_flgRightColHasRepeatedGridLines, value); }
		}

		#endregion

		/// <summary>
		/// Копирует содержимое нового объекта RenderFragment из исходного.
        /// Используется в методе Clone
		/// </summary>
		/// <param name="source">Источник копирования. Должен быть типа RenderTableFragment</param>
		public override void AssignFrom(RenderFragment source)
		{
			// The four arrays are cloned so the copy can be cut and resized without touching the
			// source; line widths are copied as values. A source of another type copies only the
			// base state.
			base.AssignFrom(source);
			RenderTableFragment rt = (source as RenderTableFragment);
			if (rt != null)
			{
				_colsOrdinals = (int[])rt._colsOrdinals.Clone();
				_colsSizes = (double[])rt._colsSizes.Clone();
				_rowsOrdinals = (int[])rt._rowsOrdinals.Clone();
				_rowsSizes = (double[])rt._rowsSizes.Clone();
				_horzGridLineWidth = rt._horzGridLineWidth;
				_vertGridLineWidth = rt._vertGridLineWidth;
			}
		}

		/// <summary>
		/// Описывает объекта RenderTable отчета, частью которого является текущий фрагмент
		/// </summary>
		public RenderTable RenderObject
		{
			get
			{
				return (RenderTable)base.RenderObject;
			}
		}

        /// <summary>
        /// Количество колонок в фрагменте
        /// </summary>
        public int ColCount
        {
            get
            {
                // Zero while the ordinal array is null.
                return _colsOrdinals != null ? _colsOrdinals.Length : 0;
            }
        }
        /// <summary>
        /// Количество строк в фрагменте
        /// </summary>
        public int RowCount
        {
            get
            {
                return _rowsOrdinals != null ? _rowsOrdinals.Length : 0;
            }
        }
        /// <summary>
        /// Количество строк заголовка (для горизонтального разбиения таблицы), в фрагменте
        /// </summary>
        public int TopHeaderRowCount
        {
            get
            {
                // Both lists are rebuilt on every read, and a row in several title groups counts
                // once per group.
                int[] rw, f;
                GetTopBottomHeadersInfo(out rw, out f);
                return rw != null ? rw.Length : 0;
            }
        }
        /// <summary>
        /// Количество строк в блоке "нижних колонтитулов" (для горизонтального разбиения таблицы), в фрагменте
        /// </summary>
        public int BottomFooterRowCount
        {
            get
            {
                int[] rw, f;
                GetTopBottomHeadersInfo(out rw, out f);
                return f != null ? f.Length : 0;
            }
        }
        /// <summary>
        /// Количество колонок в блоке заголовка (для вертикального разбиения таблицы), в фрагменте
        /// </summary>
        public int LeftHeaderColCount
        {
            get
            {
                int[] l, r;
                GetLeftRightHeadersInfo(out l, out r);
                return l != null ? l.Length : 0;
            }
        }
        /// <summary>
        /// Количество колонок в блоке нижних колонтитулов (для вертикального разбиения таблицы), в фрагменте
        /// </summary>
        public int RightFooterColCount
        {
            get
            {
                int[] l, r;
                GetLeftRightHeadersInfo(out l, out r);
                return r != null ? r.Length : 0;
            }
        }

        #region IC1SerializableObject implementation

        void IC1SerializableObject.SetParent(object parent)
        {
        }

        void IC1SerializableObject.AfterDeserialization()
        {
            // Missing arrays become empty so layout and drawing can use Length without null
            // checks.
            if (_colsOrdinals == null)
                _colsOrdinals = new int[0];
            if (_colsSizes == null)
                _colsSizes = new double[0];
            if (_rowsOrdinals == null)
                _rowsOrdinals = new int[0];
            if (_rowsSizes == null)
                _rowsSizes = new double[0];
        }
        #endregion
    }
}

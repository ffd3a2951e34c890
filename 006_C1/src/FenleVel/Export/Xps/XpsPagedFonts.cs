/*
 * Records, for each font in the document's EmbeddedFonts, which pages use it, so a page export can
 * tell fonts appearing for the first time from fonts already used on an earlier page. The
 * constructor walks every page's fragment tree once, matching each text item to an embedded font;
 * GetPageFonts then answers per page, and GetFontInfo returns the FontInfo built for each font up
 * front.
 */
using System.Collections.Generic;
using C1.FenleVel.Util;

namespace C1.FenleVel.Export.Xps
{
	internal class XpsPagedFonts
	{
		EmbeddedFontCollection _fonts;

		// key: embedded font, value: list of pages the font is used on
		Dictionary<EmbeddedFont, List<int>> _fontsPages = new Dictionary<EmbeddedFont, List<int>>();

		Dictionary<EmbeddedFont, C1.FenleVel.Util.FontInfo> _fontInfos = new Dictionary<EmbeddedFont, C1.FenleVel.Util.FontInfo>();

		public XpsPagedFonts(C1PrintDocument c1doc)
		{
			_scanAutoEmbeddedFonts(c1doc);
			foreach (EmbeddedFont fnt in _fonts)
			{
				_fontInfos.Add(fnt, new C1.FenleVel.Util.FontInfo(fnt));
			}
		}

		/// <summary>
		/// A font goes to firstUse when its first recorded page equals pageIndex and to reuse when
		/// the page appears later in its list, e.g. list [2, 5] gives firstUse on page 2 and reuse
		/// on page 5; fonts with CanEmbed false or no pages are left out.
		/// </summary>
		public void GetPageFonts(int pageIndex, out List<EmbeddedFont> firstUse, out List<EmbeddedFont> reuse)
		{
			firstUse = new List<EmbeddedFont>();
			reuse = new List<EmbeddedFont>();
			foreach (KeyValuePair<EmbeddedFont, List<int>> pageFonts in _fontsPages)
			{
				EmbeddedFont ef = pageFonts.Key;
				if (ef.CanEmbed)
				{
					List<int> lst = pageFonts.Value;
					if (lst.Count > 0)
					{
						if (lst[0] == pageIndex)
						{
							firstUse.Add(pageFonts.Key);
						}
						else if (lst.Contains(pageIndex))
						{
							reuse.Add(pageFonts.Key);
						}
					}
				}
			}
		}

		public C1.FenleVel.Util.FontInfo GetFontInfo(EmbeddedFont ef)
		{
			// Throws KeyNotFoundException for a font not in the document's collection.
			return _fontInfos[ef];
		}

		void _scanAutoEmbeddedFonts(C1PrintDocument c1doc)
		{
			_fonts = c1doc.EmbeddedFonts;
			foreach (EmbeddedFont ef in _fonts)
			{
				_fontsPages.Add(ef, new List<int>());
			}
			foreach (C1Page page in c1doc.Pages)
			{
				if (page.HasFragments)
				{
					_scanFragmentAutoEmbeddedFonts(page.Fragments);
				}
			}
		}

		void _scanFragmentAutoEmbeddedFonts(RenderFragmentCollection fragments)
		{
			foreach (RenderFragment rf in fragments)
			{
				IRenderTextFragment irtf = rf as IRenderTextFragment;
				if (irtf != null)
				{
					C1TextBase cr0 = irtf.BuildC1Text(true);
					if (cr0 != null && cr0.Items != null && cr0.Items.Count > 0)
					{
						for (int i = 0; i < cr0.Items.Count; i++)
						{
							C1TextBase.TextItemBase ti = cr0.Items[i] as C1TextBase.TextItemBase;
							if (ti != null)
							{
								EmbeddedFont f = _fonts.FindBestMatch(ti.FontFamilyName, int.MinValue, ti.FontStyle);
								List<int> fontPages = _fontsPages[f];
								// Each page index is kept once per font, in the order pages are
								// met, which makes element 0 the first use.
								if (!fontPages.Contains(rf.Page.Index))
								{
									fontPages.Add(rf.Page.Index);
								}
							}
						}
					}
				}
				// Recurses into children whether or not this fragment held text.
				if (rf.HasChildren)
				{
					_scanFragmentAutoEmbeddedFonts(rf.Children);
				}
			}
		}
	}
}

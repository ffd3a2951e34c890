/*
 * Converts older-style border, text alignment and picture settings into the TalleRen style model
 * and back. Border width, color and style become a LineDef, or null when there is no border. Text
 * alignment moves between a horizontal and vertical enum pair and the single FieldAlignEnum
 * through two lookup tables indexed by enum ordinals. A General alignment is resolved per text:
 * numbers go right and middle, anything else left and top. Picture align and scale pairs are
 * written as boolean and enum values under a style's image property keys.
 */
using C1.FenleVel;
using C1.FenleVel.Scripting;
using System;
using System.Globalization;
using System.Windows.Media;

namespace C1.TalleRen
{
    internal static class TalleRenUtils
    {
        /// <summary>
        /// IStyleOwner to used for LineDefs.
        /// We want LineDefs to be independant of any RenderObject,
        /// so we create an empty style owner for the RenderStyles of each LineDef. 
        /// </summary>
        internal static readonly StyleOwner s_StyleOwner = new StyleOwner();

        /// <summary>
        /// StyleOwner implementation to use, if a LineDef or BrushDef or so is not logically 
        /// used within a RenderObject but stand-alone.
        /// It is required to provide a StyleOwner to all LineDefs and the like, but we don't want
        /// those objects to be dependant on any RenderObject.
        /// </summary>
        public class StyleOwner : IStyleOwner
        {
            /// <summary>
            /// Every member of this owner returns null, so a style attached to it has no parent,
            /// dictionary or embedded fonts to take values from. Because it holds no state, the
            /// single shared s_StyleOwner instance can serve all stand-alone objects.
            /// </summary>
            object IStyleOwner.GetProp(int propKey, IScriptContext context)
            {
                return null;
            }

            object IStyleOwner.GetAmbientPropValue(int propKey, IScriptContext context)
            {
                return null;
            }

            object IStyleOwner.GetNonAmbientPropValue(int propKey, IScriptContext context)
            {
                return null;
            }

            IStyleOwner IStyleOwner.AmbientParent
            {
                get { return null; }
            }

            Style IStyleOwner.Style
            {
                get { return null; }
            }

            Dictionary IStyleOwner.Dictionary
            {
                get { return null; }
            }

            EmbeddedFontCollection IStyleOwner.EmbeddedFonts
            {
                get { return null; }
            }
        }

        /// <summary>
        /// The width is always taken as twips. Any style not matched below, Solid included,
        /// produces a LineDef without a pattern array.
        /// </summary>
        internal static LineDef BorderToLineDef(double borderWidthTw, Color borderColor, BorderStyleEnum borderStyle)
        {
            // A zero or negative width or the Transparent style means no border, signalled to the caller
            // by null.
            if (borderWidthTw <= 0 || borderStyle == BorderStyleEnum.Transparent)
                return null;

            // Each patterned style passes its own float array. For example, DashDot gives { 8, 8,
            // 1, 8 } and Dot gives { 1, 6 }.
            switch (borderStyle)
            {
                case BorderStyleEnum.Dash: return new LineDef(new Unit(borderWidthTw, UnitTypeEnum.Twip), borderColor, new float[] { 8, 8 });
                case BorderStyleEnum.DashDot: return new LineDef(new Unit(borderWidthTw, UnitTypeEnum.Twip), borderColor, new float[] { 8, 8, 1, 8 });
                case BorderStyleEnum.DashDotDot: return new LineDef(new Unit(borderWidthTw, UnitTypeEnum.Twip), borderColor, new float[] { 8, 8, 1, 8, 1, 8 });
                case BorderStyleEnum.Dot: return new LineDef(new Unit(borderWidthTw, UnitTypeEnum.Twip), borderColor, new float[] { 1, 6 });
                case BorderStyleEnum.Solid:
                default: return new LineDef(new Unit(borderWidthTw, UnitTypeEnum.Twip), borderColor);
            }
        }

        /// <summary>
        /// Converts a simple RenderStyle (two enum values) into fully general text alignment used
        /// in TalleRen (FieldAlignEnum).
        /// </summary>
        private static readonly FieldAlignEnum[,] s_ToFieldAlign = new FieldAlignEnum[,] 
            { 
                { FieldAlignEnum.LeftTop, FieldAlignEnum.LeftMiddle, FieldAlignEnum.LeftBottom },
                { FieldAlignEnum.CenterTop, FieldAlignEnum.CenterMiddle, FieldAlignEnum.CenterBottom },
                { FieldAlignEnum.RightTop, FieldAlignEnum.RightMiddle, FieldAlignEnum.RightBottom},
                { FieldAlignEnum.JustTop, FieldAlignEnum.JustMiddle, FieldAlignEnum.JustBottom }
            };

        /// <summary>
        /// Converts a fully general text alignment used in TalleRen (FieldAlignEnum)
        /// into a simple RenderStyle (two enum values).
        /// </summary>
        internal static readonly FAR[] s_FromFieldAlign = new FAR[] { 
            new FAR(AlignHorzEnum.Left, AlignVertEnum.Top),
            new FAR(AlignHorzEnum.Center, AlignVertEnum.Top),
            new FAR(AlignHorzEnum.Right, AlignVertEnum.Top),
            new FAR(AlignHorzEnum.Left, AlignVertEnum.Bottom),
            new FAR(AlignHorzEnum.Center, AlignVertEnum.Bottom),
            new FAR(AlignHorzEnum.Right, AlignVertEnum.Bottom),
            new FAR(AlignHorzEnum.Left, AlignVertEnum.Center),
            new FAR(AlignHorzEnum.Center, AlignVertEnum.Center),
            new FAR(AlignHorzEnum.Right, AlignVertEnum.Center),
            new FAR(AlignHorzEnum.Justify, AlignVertEnum.Top),
            new FAR(AlignHorzEnum.Justify, AlignVertEnum.Bottom),
            new FAR(AlignHorzEnum.Justify, AlignVertEnum.Center) 
        };

        /// <summary>
        /// Converts a horizontal and vertical align value into 
        /// the fully general FieldAlignEnum.
        /// </summary>
        internal static FieldAlignEnum FieldAlignFromRenderField(RenderField renderField)
        {
            // The General flag is checked first, so whatever values the style still holds for
            // horizontal and vertical alignment are ignored while it is set.
            if (renderField.GeneralTextAlignment)
                return FieldAlignEnum.General;

            // The table rows are ordered Left, Center, Right, Justify and the columns Top, Middle,
            // Bottom. AlignHorzEnum and AlignVertEnum ordinals must therefore follow that order.
            // An ordinal outside the 4 by 3 grid throws IndexOutOfRangeException.
            return s_ToFieldAlign[(int)renderField.Style.TextAlignHorz, (int)renderField.Style.TextAlignVert];
        }

        internal static void FieldAlignToRenderField(RenderField renderField, FieldAlignEnum fieldAlign)
        {
            if (fieldAlign == FieldAlignEnum.General)
            {
                // General is stored only as the flag. The style values under keys 31 and 32 are
                // deleted so that none are left behind. Reading back through
                // FieldAlignFromRenderField then returns General because of the flag check.
                renderField.GeneralTextAlignment = true;
                renderField.Style.DeletePropValue(31);
                renderField.Style.DeletePropValue(32);
            }
            else
            {
                renderField.GeneralTextAlignment = false;
                // s_FromFieldAlign is indexed by FieldAlignEnum ordinal. Its order is the three
                // Top entries, then the three Bottom entries, then the three Middle entries, then
                // Justify Top, Bottom and Middle. So ordinal 3 must be LeftBottom and ordinal 6
                // LeftMiddle. General never reaches this lookup because the branch above handles
                // it.
                renderField.Style.TextAlignHorz = s_FromFieldAlign[(int)fieldAlign].Horz;
                renderField.Style.TextAlignVert = s_FromFieldAlign[(int)fieldAlign].Vert;
            }
        }

        /// <summary>
        /// Holds one horizontal and vertical alignment pair for the s_FromFieldAlign table. The
        /// table entries are shared instances, so assigning to Horz or Vert of an entry would
        /// change the mapping for every later lookup.
        /// </summary>
        internal class FAR
        {
            public AlignHorzEnum Horz;
            public AlignVertEnum Vert;
            public FAR(AlignHorzEnum horz, AlignVertEnum vert)
            {
                Horz = horz;
                Vert = vert;
            }
        }

        /// <summary>
        /// Turns a FieldAlignEnum into the two-enum form for one piece of text. Only General
        /// depends on the text. Every other value is looked up directly.
        /// </summary>
        internal static void GetTextAlignment(FieldAlignEnum fieldAlign, string fieldText, out AlignHorzEnum horzAlign, out AlignVertEnum vertAlign)
        {
            if (fieldAlign == FieldAlignEnum.General)
            {
                // LeftTop is the result for General when the text is null, empty or does not parse
                // as a number.
                fieldAlign = FieldAlignEnum.LeftTop;

                double d;
                // Parsing uses NumberStyles.Any with the invariant culture, so text such as
                // "1,000", " 42 " or "(5)" counts as a number and becomes RightMiddle, which is
                // Right and Center. Text such as "abc" stays LeftTop, which is Left and Top.
                if (!string.IsNullOrEmpty(fieldText) && double.TryParse(fieldText, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out d))
                {
                    fieldAlign = FieldAlignEnum.RightMiddle;
                }
            }
            // Both outputs come from the same table entry, which is selected by the possibly
            // rewritten fieldAlign.
            horzAlign = s_FromFieldAlign[(int)fieldAlign].Horz;
            vertAlign = s_FromFieldAlign[(int)fieldAlign].Vert;
        }

        internal static void PicturePropsToImageAlign(PictureAlignEnum pictureAlign, PictureScaleEnum pictureScale, RenderObject ro)
        {
            // Passes the literal keys 12 to 18 in the same parameter order as the named Style
            // constants used by the overload taking a Style: align horizontal, align vertical,
            // stretch horizontal, stretch vertical, keep aspect ratio, tile horizontal, tile
            // vertical.
            PicturePropsToImageAlign(pictureAlign, pictureScale, ro.Style,
                 12,
                 13,
                 14,
                 15,
                 16,
                 17,
                 18);

            // Only a RenderField gets the HidePicture flag. Any other RenderObject receives just
            // the style values.
            RenderField rf = ro as RenderField;
            if (rf != null)
                rf.HidePicture = (pictureScale == PictureScaleEnum.Hide);
        }

        /// <summary>
        /// Applies picture alignment and scaling to a style, using its image property keys.
        /// </summary>
        internal static void PicturePropsToImageAlign(PictureAlignEnum pictureAlign, PictureScaleEnum pictureScale, Style style)
        {
            PicturePropsToImageAlign(pictureAlign, pictureScale, style,
                 Style.c_propImageAlignAlignHorz, Style.c_propImageAlignAlignVert,
                 Style.c_propImageAlignStretchHorz, Style.c_propImageAlignStretchVert,
                 Style.c_propImageAlignKeepAspectRatio, Style.c_propImageAlignTileHorz, Style.c_propImageAlignTileVert);
        }

        /// <summary>
        /// The key parameters let the same mapping write into different property sets of a style.
        /// The caller chooses which keys receive each value.
        /// </summary>
        internal static void PicturePropsToImageAlign(PictureAlignEnum pictureAlign, PictureScaleEnum pictureScale, Style style, int alignHorz, int alignVert, int stretchHorz, int stretchVert, int keepAspectRatio, int tileHorz, int tileVert)
        {
            // Convert old picture align enums:
            switch (pictureAlign)
            {
                // These legacy align values carry a scale mode of their own. Each one is folded
                // into LeftTop and overrides the pictureScale that was passed in. For example,
                // Zoom becomes LeftTop with Scale, which sets stretch on both axes and keeps the
                // aspect ratio.
                case PictureAlignEnum.Stretch: pictureAlign = PictureAlignEnum.LeftTop; pictureScale = PictureScaleEnum.Stretch; break;
                case PictureAlignEnum.Tile: pictureAlign = PictureAlignEnum.LeftTop; pictureScale = PictureScaleEnum.Tile; break;
                case PictureAlignEnum.Zoom: pictureAlign = PictureAlignEnum.LeftTop; pictureScale = PictureScaleEnum.Scale; break;
                case PictureAlignEnum.Clip: pictureAlign = PictureAlignEnum.LeftTop; pictureScale = PictureScaleEnum.Clip; break;
            }

            // Only the nine position values set alignment. Any other pictureAlign value leaves the
            // two alignment keys unchanged.
            switch (pictureAlign)
            {
                case PictureAlignEnum.LeftTop:
                    style.SetPropValue(alignHorz, ImageAlignHorzEnum.Left);
                    style.SetPropValue(alignVert, ImageAlignVertEnum.Top);
                    break;
                case PictureAlignEnum.CenterTop:
                    style.SetPropValue(alignHorz, ImageAlignHorzEnum.Center);
                    style.SetPropValue(alignVert, ImageAlignVertEnum.Top);
                    break;
                case PictureAlignEnum.RightTop:
                    style.SetPropValue(alignHorz, ImageAlignHorzEnum.Right);
                    style.SetPropValue(alignVert, ImageAlignVertEnum.Top);
                    break;
                case PictureAlignEnum.LeftMiddle:
                    style.SetPropValue(alignHorz, ImageAlignHorzEnum.Left);
                    style.SetPropValue(alignVert, ImageAlignVertEnum.Center);
                    break;
                case PictureAlignEnum.CenterMiddle:
                    style.SetPropValue(alignHorz, ImageAlignHorzEnum.Center);
                    style.SetPropValue(alignVert, ImageAlignVertEnum.Center);
                    break;
                case PictureAlignEnum.RightMiddle:
                    style.SetPropValue(alignHorz, ImageAlignHorzEnum.Right);
                    style.SetPropValue(alignVert, ImageAlignVertEnum.Center);
                    break;
                case PictureAlignEnum.LeftBottom:
                    style.SetPropValue(alignHorz, ImageAlignHorzEnum.Left);
                    style.SetPropValue(alignVert, ImageAlignVertEnum.Bottom);
                    break;
                case PictureAlignEnum.CenterBottom:
                    style.SetPropValue(alignHorz, ImageAlignHorzEnum.Center);
                    style.SetPropValue(alignVert, ImageAlignVertEnum.Bottom);
                    break;
                case PictureAlignEnum.RightBottom:
                    style.SetPropValue(alignHorz, ImageAlignHorzEnum.Right);
                    style.SetPropValue(alignVert, ImageAlignVertEnum.Bottom);
                    break;
            }

            switch (pictureScale)
            {
                // Clip turns off stretching and tiling on both axes and sets keep aspect ratio to
                // true.
                case PictureScaleEnum.Clip:
                    style.SetPropValue(stretchHorz, false);
                    style.SetPropValue(stretchVert, false);
                    style.SetPropValue(keepAspectRatio, true);
                    style.SetPropValue(tileHorz, false);
                    style.SetPropValue(tileVert, false);
                    break;
                case PictureScaleEnum.Stretch:
                // Stretch and Scale differ only in keep aspect ratio: false for Stretch, true for
                // Scale.
                case PictureScaleEnum.Scale:
                    style.SetPropValue(stretchHorz, true);
                    style.SetPropValue(stretchVert, true);
                    style.SetPropValue(keepAspectRatio, pictureScale == PictureScaleEnum.Scale);
                    style.SetPropValue(tileHorz, false);
                    style.SetPropValue(tileVert, false);
                    break;
                // Tile turns on tiling on both axes and off stretching. Any scale value not listed
                // here writes none of the five keys.
                case PictureScaleEnum.Tile:
                    style.SetPropValue(stretchHorz, false);
                    style.SetPropValue(stretchVert, false);
                    style.SetPropValue(keepAspectRatio, true);
                    style.SetPropValue(tileHorz, true);
                    style.SetPropValue(tileVert, true);
                    break;
            }
        }
    }
}

/*
 * Finds icon kinds in four MahApps icon packs (Unicons, Material, RemixIcon, FontAwesome) from
 * typed text and turns them into tinted DrawingImages. Each pack region repeats one pattern. A
 * lookup method resolves the text through GetMatchingEnum and, on a hit, passes the kind to its
 * GetIconFromMetro overload, which draws the kind's path data. A list method filters names through
 * GetMatchingEnumList. All members are static and share no state.
 */
using MahApps.Metro.IconPacks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace AuroraUIComponent.Util
{
    public class IconUtil
    {
        /// <summary>
        /// Resolves text to one value, ignoring case. An exact name wins; otherwise the first name
        /// containing the text is chosen, in Enum.GetValues order, which sorts by underlying value.
        /// Example: for "arrow", a value named Arrow beats ArrowUp.
        /// </summary>
        private static T GetMatchingEnum<T>(string strKind)
        {
            if (string.IsNullOrEmpty(strKind))
                return default(T);

            //大文字小文字は無視する。
            if (Enum.GetValues(typeof(T)).Cast<T>().Any(x => x.ToString().ToLower() == strKind.ToLower()))
                return Enum.GetValues(typeof(T)).Cast<T>().FirstOrDefault(x => x.ToString().ToLower() == strKind.ToLower());

            if (Enum.GetValues(typeof(T)).Cast<T>().Any(x => x.ToString().ToLower().Contains(strKind.ToLower())))
                return Enum.GetValues(typeof(T)).Cast<T>().FirstOrDefault(x => x.ToString().ToLower().Contains(strKind.ToLower()));

            // Callers test against default(T), so the kind whose value equals the default is
            // reported as no match even when named exactly.
            return default(T);
        }

        /// <summary>
        /// Returns every value whose name contains the text, ignoring case, in Enum.GetValues
        /// order; null or empty text returns all values, and no hit gives an empty list.
        /// </summary>
        private static List<T> GetMatchingEnumList<T>(string strKind)
        {
            if (string.IsNullOrEmpty(strKind))
                return Enum.GetValues(typeof(T)).Cast<T>().ToList();

            return Enum.GetValues(typeof(T)).Cast<T>().Where(x => x.ToString().ToLower().Contains(strKind.ToLower())).ToList();
        }

        #region Unicons
        /// <summary>
        /// Parses the icon control's Data path markup into a Geometry filled with the brush.
        /// Creating the control needs a WPF UI thread. Freeze makes the image read-only and usable
        /// from other threads, but it requires the brush to be freezable too.
        /// </summary>
        public static DrawingImage GetIconFromMetro(PackIconUniconsKind kind, SolidColorBrush brush)
        {
            var icon = new PackIconUnicons() { Kind = kind };
            var drawing = new GeometryDrawing();
            drawing.Geometry = Geometry.Parse(icon.Data);
            drawing.Brush = brush;
            var drawingImage = new DrawingImage(drawing);
            drawingImage.Freeze();
            return drawingImage;
        }

        /// <summary>
        /// 指定文字に一致するアイコンから塗りを変更して取得
        /// </summary>
        public static (string KeyName, DrawingImage Image) GetIconFromMetroUnicons(string strKind, SolidColorBrush brush)
        {
            // KeyName comes back in the enum's own spelling, so partial or differently cased input
            // is returned in canonical form.
            PackIconUniconsKind kind = GetMatchingEnum<PackIconUniconsKind>(strKind);
            if (kind != default(PackIconUniconsKind))
            {
                return (kind.ToString(), GetIconFromMetro(kind, brush));
            }

            // No match yields (null, null).
            return (null, null);
        }


        /// <summary>
        /// An empty text lists every Unicons kind name.
        /// </summary>
        public static List<string> GetMetroUniconsList(string strKind)
        {
            var newList = new List<string>();
            GetMatchingEnumList<PackIconUniconsKind>(strKind).ForEach(x =>
            {
                newList.Add(x.ToString());
            });
            return newList;
        }
        #endregion

        #region Material
        /// <summary>
        /// Same build steps as the Unicons overload, using the Material control's path data.
        /// </summary>
        public static DrawingImage GetIconFromMetro(PackIconMaterialKind kind, SolidColorBrush brush)
        {
            var icon = new PackIconMaterial() { Kind = kind };
            var drawing = new GeometryDrawing();
            drawing.Geometry = Geometry.Parse(icon.Data);
            drawing.Brush = brush;
            var drawingImage = new DrawingImage(drawing);
            drawingImage.Freeze();
            return drawingImage;
        }

        /// <summary>
        /// 指定文字に一致するアイコンから塗りを変更して取得
        /// </summary>
        public static (string KeyName, DrawingImage Image) GetIconFromMetroMaterial(string strKind, SolidColorBrush brush)
        {
            // Exact name first, then the first substring hit; the default value means no match.
            PackIconMaterialKind kind = GetMatchingEnum<PackIconMaterialKind>(strKind);
            if (kind != default(PackIconMaterialKind))
            {
                return (kind.ToString(), GetIconFromMetro(kind, brush));
            }

            return (null, null);
        }


        /// <summary>
        /// Material name suggestions, or all names when the text is empty.
        /// </summary>
        public static List<string> GetMetroMaterialList(string strKind)
        {
            var newList = new List<string>();
            GetMatchingEnumList<PackIconMaterialKind>(strKind).ForEach(x =>
            {
                newList.Add(x.ToString());
            });
            return newList;
        }
        #endregion

        #region RemixIcon
        /// <summary>
        /// RemixIcon counterpart; the output is frozen, so its brush cannot be changed afterward.
        /// </summary>
        public static DrawingImage GetIconFromMetro(PackIconRemixIconKind kind, SolidColorBrush brush)
        {
            var icon = new PackIconRemixIcon() { Kind = kind };
            var drawing = new GeometryDrawing();
            drawing.Geometry = Geometry.Parse(icon.Data);
            drawing.Brush = brush;
            var drawingImage = new DrawingImage(drawing);
            drawingImage.Freeze();
            return drawingImage;
        }

        /// <summary>
        /// 指定文字に一致するアイコンから塗りを変更して取得
        /// </summary>
        public static (string KeyName,DrawingImage Image) GetIconFromMetroRemix(string strKind, SolidColorBrush brush)
        {
            // Returns the canonical RemixIcon name and image, or (null, null).
            PackIconRemixIconKind kind = GetMatchingEnum<PackIconRemixIconKind>(strKind);
            if (kind != default(PackIconRemixIconKind))
            {
                return (kind.ToString(), GetIconFromMetro(kind, brush));
            }

            return (null,null);
        }


        /// <summary>
        /// Case-insensitive substring filter over RemixIcon names.
        /// </summary>
        public static List<string> GetMetroRemixIconList(string strKind)
        {
            var newList = new List<string>();
            GetMatchingEnumList<PackIconRemixIconKind>(strKind).ForEach(x =>
            {
                newList.Add(x.ToString());
            });
            return newList;
        } 
        #endregion

        #region FontAwesome
        /// <summary>
        /// FontAwesome counterpart; the DrawingImage takes its size from the geometry's bounds.
        /// </summary>
        public static DrawingImage GetIconFromMetro(PackIconFontAwesomeKind kind, SolidColorBrush brush)
        {
            var icon = new PackIconFontAwesome() { Kind = kind };
            var drawing = new GeometryDrawing();
            drawing.Geometry = Geometry.Parse(icon.Data);
            drawing.Brush = brush;
            var drawingImage = new DrawingImage(drawing);
            drawingImage.Freeze();
            return drawingImage;
        }

        /// <summary>
        /// 指定文字に一致するアイコンから塗りを変更して取得
        /// </summary>
        public static (string KeyName, DrawingImage Image) GetIconFromMetroFontAwesome(string strKind, SolidColorBrush brush)
        {
            // Partial input resolves to the first FontAwesome kind containing it.
            PackIconFontAwesomeKind kind = GetMatchingEnum<PackIconFontAwesomeKind>(strKind);
            if (kind != default(PackIconFontAwesomeKind))
            {
                return (kind.ToString(), GetIconFromMetro(kind, brush));
            }

            return (null, null);
        }


        /// <summary>
        /// FontAwesome name suggestions for the typed text.
        /// </summary>
        public static List<string> GetMetroFontAwesomeList(string strKind)
        {
            var newList = new List<string>();
            GetMatchingEnumList<PackIconFontAwesomeKind>(strKind).ForEach(x =>
            {
                newList.Add(x.ToString());
            });
            return newList;
        }
        #endregion
    }
}

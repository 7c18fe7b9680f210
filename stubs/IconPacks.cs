// Stand-in for MahApps.Metro.IconPacks (not served here): the four icon controls the library reads path data
// from, and their kind enums. The default kind, None, means "not found". The art is a blank placeholder: every
// kind draws an empty path.
using System.Windows.Controls;

namespace MahApps.Metro.IconPacks
{
    public enum PackIconUniconsKind { None, Home, Setting, Search, Times, Check }
    public enum PackIconMaterialKind { None, Home, HomeOutline, Cog, Close, Check }
    public enum PackIconRemixIconKind { None, HomeLine, HomeFill, SettingsLine, CloseLine, CheckLine }
    public enum PackIconFontAwesomeKind { None, HomeSolid, CogSolid, SearchSolid, TimesSolid, CheckSolid }

    public class PackIconBase<TKind> : Control
    {
        public TKind Kind { get; set; }
        public string Data => "M0,0";
    }

    public class PackIconUnicons : PackIconBase<PackIconUniconsKind> { }
    public class PackIconMaterial : PackIconBase<PackIconMaterialKind> { }
    public class PackIconRemixIcon : PackIconBase<PackIconRemixIconKind> { }
    public class PackIconFontAwesome : PackIconBase<PackIconFontAwesomeKind> { }
}

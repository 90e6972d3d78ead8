// Stand-in for Blazor.AdminLte's layout manager: whether the nav bar, side bar and footer stay fixed.
// NavBar and SideBarContainer read the flags when they render.
namespace Blazor.AdminLte
{
    public interface ILayoutManager
    {
        bool IsFooterFixed { get; set; }
        bool IsNavBarFixed { get; set; }
        bool IsSideBarFixed { get; set; }
    }
}

namespace Blazor.AdminLte.Models
{
    public class LayoutManager : ILayoutManager
    {
        public bool IsFooterFixed { get; set; }
        public bool IsNavBarFixed { get; set; }
        public bool IsSideBarFixed { get; set; }
    }
}

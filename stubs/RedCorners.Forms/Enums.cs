// Stand-in for RedCorners.Forms' layout enums: the values the app picks for tab bars, title bars and side bars.
namespace RedCorners.Forms
{
    public enum TitleAlignments
    {
        Center
    }

    public enum TitleBarPositions
    {
        Top
    }

    public enum ImageButtonOrientations
    {
        Up
    }

    public enum ImageButtonStyles
    {
        ImageText
    }

    public enum TabBarPositions
    {
        Bottom
    }

    public enum TabbedContentTransitions
    {
        Slide
    }

    public enum SideBarSides
    {
        Bottom
    }
}

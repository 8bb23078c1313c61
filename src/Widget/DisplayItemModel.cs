using System.Windows;

namespace SpeedBall.Widget
{
    /// <summary>A button of the right menu, by its x:Name, and whether it shows.</summary>
    public class DisplayItemModel
    {
        public string name;
        public Visibility visiblity;
    }

    /// <summary>A menu entry name and its name in the menu's JSON data.</summary>
    public class DataDictionaryItem
    {
        public string itemName;
        public string itemJsonName;
    }

    /// <summary>Where the right menu's button set came from.</summary>
    public enum DataState
    {
        Local,
        Server,
        Merged
    }

    public enum FuncDisPlayState
    {
        Normal,
        More
    }

    public enum SoftwareDisPlayState
    {
        Normal,
        More
    }

    public enum MenuMode
    {
        bigIcon,
        weight
    }
}

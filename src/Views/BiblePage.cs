using CyroLia.Controls;

namespace CyroLia.Views;

public sealed class BiblePage : WorshipPage
{
    public BiblePage()
    {
        Title = "Bible";
    }
}

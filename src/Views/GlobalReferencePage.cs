using CyroLia.Controls;

namespace CyroLia.Views;

public sealed class GlobalReferencePage : WorshipPage
{
    public GlobalReferencePage()
    {
        Title = "Global reference";
    }
}

using CyroLia.ViewModels;
using CyroLia.Controls;

namespace CyroLia.Views;

[QueryProperty(nameof(HymnId), "id")]
public partial class HymnDetailPage : WorshipPage
{
}

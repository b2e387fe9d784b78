/*
 * Keeps a back-stack of tab routes, seeded with MainPage and capped at 64 by dropping the oldest.
 * Repeats of the current route are ignored.
 */
namespace CyroLia.Models;

public sealed class TabNavigationHistory
{
    private readonly List<string> _routes = ["MainPage"];

    public bool HasPrevious => _routes.Count > 1;
    public string Current => _routes[^1];

    public void Record(string route)
    {
        if (route == Current)
            return;
        _routes.Add(route);
        if (_routes.Count > 64)
            _routes.RemoveAt(0);
    }

    public string TakePrevious()
    {
        if (HasPrevious)
            _routes.RemoveAt(_routes.Count - 1);
        return Current;
    }
}

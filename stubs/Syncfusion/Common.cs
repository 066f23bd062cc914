// Stand-in for Syncfusion's shared plumbing: plain C# helpers letting child components register with their parent, written from their callers in src/
using System.Collections;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor;

internal interface IParent { void Register(object part, bool add); }

public abstract class SfChild : ComponentBase, IDisposable
{
    [CascadingParameter] internal IParent Parent { get; set; }
    protected override void OnInitialized() => Parent?.Register(this, true);
    public void Dispose() => Parent?.Register(this, false);
}

public abstract class SfContent : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }
    protected override void BuildRenderTree(RenderTreeBuilder b) => b.AddContent(0, ChildContent);
}

internal static class Reflect
{
    public static object Get(object o, string path)
    {
        foreach (var m in (path ?? "").Split('.', StringSplitOptions.RemoveEmptyEntries))
            o = o == null ? null : o.GetType().GetProperty(m) is { } p ? p.GetValue(o) : o.GetType().GetField(m)?.GetValue(o);
        return o;
    }

    public static List<object> Items(object value) => value switch
    {
        null => new(),
        string s => new() { s },
        IEnumerable e => e.Cast<object>().ToList(),
        _ => new() { value }
    };

    public static T To<T>(List<object> values)
    {
        var t = typeof(T);
        if (t.IsArray)
        {
            var a = Array.CreateInstance(t.GetElementType(), values.Count);
            for (int i = 0; i < values.Count; i++) a.SetValue(values[i], i);
            return (T)(object)a;
        }
        if (t != typeof(string) && typeof(IList).IsAssignableFrom(t))
        {
            var l = (IList)Activator.CreateInstance(t);
            foreach (var v in values) l.Add(v);
            return (T)l;
        }
        return values.Count > 0 && values[0] is T one ? one : default;
    }
}

// Stand-in for the host: the indexed-property form (x.Layer[i], x.Value[i], x.Extension[i]) of
// the host's COM properties, which C# offers only for imported COM types, given as C# 14
// extension properties over the get_X/set_X methods. Global namespace, so that every caller sees
// them without a using.
using System;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;

public struct Indexed<T>
{
    readonly Func<int, T> m_get;
    readonly Action<int, T> m_set;
    public Indexed(Func<int, T> get, Action<int, T> set = null) { m_get = get; m_set = set; }
    public T this[int i]
    {
        get { return m_get(i); }
        set { m_set(i, value); }
    }
}

public static class HostIndexing
{
    extension(IMap m) { public Indexed<ILayer> Layer => new Indexed<ILayer>(m.get_Layer); }
    extension(ICompositeLayer c) { public Indexed<ILayer> Layer => new Indexed<ILayer>(c.get_Layer); }
    extension(ILayerExtensions x) { public Indexed<object> Extension => new Indexed<object>(x.get_Extension); }
    extension(IFeature f) { public Indexed<object> Value => new Indexed<object>(f.get_Value, f.set_Value); }
}

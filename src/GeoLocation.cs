/// <summary>
/// One row of the persons location export: a name and its coordinates.
/// </summary>
internal sealed class GeoLocation<T0, T1, T2>(T0 name, T1 latitude, T2 longitude)
{
    public T0 Name => name;
    public T1 Latitude => latitude;
    public T2 Longitude => longitude;
}

/// <summary>
/// Pairs a url string with a name string, both as internal fields.
/// </summary>
internal struct GifData
{
	internal string url;
	internal string name;
}

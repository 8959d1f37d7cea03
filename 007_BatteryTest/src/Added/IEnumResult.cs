/// <summary>
/// A processing step whose result is a value of an enumeration (see <see cref="IEnumStep{T}"/>).
/// </summary>
internal interface IEnumResult
{
}

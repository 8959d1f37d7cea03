/// <summary>
/// Matrix type of a MAT-4 header (its last decimal digit): full numeric, text or sparse.
/// </summary>
internal enum Device
{
    Numeric,
    Text,
    Sparse,
}

internal struct GridOffset
{
    #pragma warning disable CS0169, CS0649

    public int Horizontal;

    public int Vertical;
}

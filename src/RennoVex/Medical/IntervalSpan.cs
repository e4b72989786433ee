namespace RennoVex.Medical
{
    public enum IntervalSpan
    {
        FromPrevious,
        ToNext
    }
}

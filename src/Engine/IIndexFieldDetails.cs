namespace Telerik.Search.Engine
{
    /// <summary>
    /// One index field: its name and the boost given to its text.
    /// </summary>
    public interface IIndexFieldDetails
    {
        string FieldName { get; }

        float Weight { get; }
    }
}

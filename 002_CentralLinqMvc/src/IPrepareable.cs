namespace Central.Linq.Mvc
{
    /// <summary>
    /// Marks the row view model that the filters act on; the site's own class implements it.
    /// </summary>
    public interface IPrepareable
    {
    }
}

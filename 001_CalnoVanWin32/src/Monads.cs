namespace CalnoVan.Monads
{
    /// <summary>
    /// Holds the namespace CalnoVan.Monads, which callers import; nothing in it is used yet.
    /// </summary>
    public static class Maybe
    {
    }
}

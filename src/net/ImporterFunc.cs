/// <summary>
/// Importer delegates convert an input value; the generic form maps TJson to TValue.
/// </summary>
internal delegate object ImporterFunc(object input);

public delegate TValue ImporterFunc<TJson, TValue>(TJson input);

/// <summary>
/// Languages: DEFAULT 0, Chinese 1, English 2, Japanese 3.
/// </summary>
public enum ELanguage
{
    DEFAULT,
    Chinese,
    English,
    Japanese
}

namespace Calabonga.Mvc.Extensions
{
    /// <summary>
    /// Одно предложение для поиска (<see cref="SuggestResult"/>)
    /// </summary>
    public interface ISuggestable
    {
        /// <summary>
        /// Текст предложения
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Описание
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Адрес
        /// </summary>
        string Url { get; }
    }
}

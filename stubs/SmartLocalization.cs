// Replaces SmartLocalization's LanguageManager: it keeps the language it is given (nothing in the game reads localized text).
namespace SmartLocalization
{
	public class LanguageManager
	{
		public static readonly LanguageManager Instance = new LanguageManager();

		public string LoadedLanguage;

		public void ChangeLanguage(string p_language)
		{
			LoadedLanguage = p_language;
		}
	}
}

/*
 * Checks the translated texts: a known language gets its own strings, while unknown languages and
 * texts a language lacks fall back to English.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using MediaProtect.Resources.Helpers;
using Xunit;

namespace MediaProtect.Tests
{
    public class ResourceTests
    {
        [Fact]
        public void GetAllGivesEachLanguageItsTextsAndEnglishForOthers()
        {
            // Looks up one text by key in the list returned for a locale.
            string Text(string locale, string key) => ResourceHelper.Current.GetAll(locale).Items.Single(i => i.Key == key).Value;

            Assert.Equal("Opslaan", Text("nl", "DialogSave"));
            Assert.Equal("Speichern", Text("de-DE", "DialogSave"));
            Assert.Equal("Save", Text("en-US", "DialogSave"));
            Assert.Equal("Save", Text("fr", "DialogSave"));
            // A region code such as de-DE resolves to its language, and a locale with no texts,
            // even a made-up one, gets English.
            Assert.Equal("Save", Text("xx-unknown", "DialogSave"));
            // English holds 60 texts, and the Locale returned is the requested code.
            Assert.Equal(60, ResourceHelper.Current.GetAll("en").Items.Count);
            Assert.Equal("nl", ResourceHelper.Current.GetAll("nl").Locale);
        }

        [Fact]
        public void GetStringResourceFallsBackToEnglishForATextTheLanguageLacks()
        {
            // GetStringResource reads the thread's UI culture, so it is saved here and restored in
            // the finally block.
            var culture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("nl-NL");
                Assert.Equal("Opslaan", ResourceHelper.Current.GetStringResource("DialogSave"));
                Assert.Equal("Save success", ResourceHelper.Current.GetStringResource("DialogSavedHeader"));
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("nl-BE");
                // nl-BE has no texts of its own and gets the neutral nl ones.
                Assert.Equal("Opslaan", ResourceHelper.Current.GetStringResource("DialogSave"));
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");
                Assert.Equal("Save", ResourceHelper.Current.GetStringResource("DialogSave"));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }
    }
}

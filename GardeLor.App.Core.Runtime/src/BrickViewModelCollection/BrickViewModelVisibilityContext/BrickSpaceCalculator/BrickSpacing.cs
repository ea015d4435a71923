/*
 * Holds a fixed spacing table for pairs of brick labels. BrickCombinations lazily yields 144
 * BrickCombination entries: twelve blocks, one per first label, each pairing that label with the
 * same twelve second labels in the same order. Each entry carries a BrickSpaceEnum parsed from a
 * one-character code. ParseBrickSpaceValue maps "0" through "5" to None, Narrow, Medium, Extended,
 * Wide and Huge, and maps anything else, here "-", to NotSpecified. Because the property is an
 * iterator, every enumeration builds all entries again and parses every code again; nothing is
 * cached.
 */
namespace GardeLor.App.Core.Runtime.BrickViewModelCollection.BrickViewModelVisibilityContext.BrickSpaceCalculator
{
    using System.Collections.Generic;
    using GardeLor.App.Core.Shared.IoC;
    using Runtime;

    /// <summary>
    /// Registered through the Service attribute as the IBrickSpacing implementation with
    /// ServiceBehaviour.NewInstance.
    /// </summary>
    [Service(typeof(IBrickSpacing), ServiceBehaviour.NewInstance)]
    public class BrickSpacing : IBrickSpacing
    {
        /// <summary>
        /// Rows come out in the order written. Every block lists its second labels as
        /// Abschnitt/Seite, Gruppentitel, Gruppenanfang, Gruppenende, Kastenbausteine, Fließtexte,
        /// Bild (ohne Titel), Bild (mit Titel), Trennlinie, Dok/Link/Tel, Checkbox, Unterseite.
        /// Keeping the grid full therefore means adding a row to every block for a new second
        /// label, and a whole block of twelve rows for a new first label.
        /// </summary>
        public IEnumerable<IBrickCombination> BrickCombinations
        {
            get
            {
                // Block for first label Abschnitt/Seite. The pair with itself and the pair with
                // Gruppenende use "-", which parses to NotSpecified, and Trennlinie gets "2"
                // (Medium). The other nine second labels all get "3", so Abschnitt/Seite followed
                // by Checkbox traces "3" to case "3" and yields Extended.
                yield return new BrickCombination("Abschnitt/Seite", "Abschnitt/Seite", ParseBrickSpaceValue("-"));
                yield return new BrickCombination("Abschnitt/Seite", "Gruppentitel", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Abschnitt/Seite", "Gruppenanfang", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Abschnitt/Seite", "Gruppenende", ParseBrickSpaceValue("-"));
                yield return new BrickCombination("Abschnitt/Seite", "Kastenbausteine", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Abschnitt/Seite", "Fließtexte", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Abschnitt/Seite", "Bild (ohne Titel)", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Abschnitt/Seite", "Bild (mit Titel)", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Abschnitt/Seite", "Trennlinie", ParseBrickSpaceValue("2"));
                yield return new BrickCombination("Abschnitt/Seite", "Dok/Link/Tel", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Abschnitt/Seite", "Checkbox", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Abschnitt/Seite", "Unterseite", ParseBrickSpaceValue("3"));
                // Block for Gruppentitel. All three group labels as second label are "-"
                // (NotSpecified). Kastenbausteine, Fließtexte, Bild (mit Titel) and Trennlinie get
                // "0" (None), Dok/Link/Tel gets "1" (Narrow), and Bild (ohne Titel), Checkbox and
                // Unterseite get "2" (Medium). Abschnitt/Seite as second label gets "5" (Huge), as
                // it does in every block except Abschnitt/Seite and Gruppenanfang, where it is
                // "-".
                yield return new BrickCombination("Gruppentitel", "Abschnitt/Seite", ParseBrickSpaceValue("5"));
                yield return new BrickCombination("Gruppentitel", "Gruppentitel", ParseBrickSpaceValue("-"));
                yield return new BrickCombination("Gruppentitel", "Gruppenanfang", ParseBrickSpaceValue("-"));
                yield return new BrickCombination("Gruppentitel", "Gruppenende", ParseBrickSpaceValue("-"));
                yield return new BrickCombination("Gruppentitel", "Kastenbausteine", ParseBrickSpaceValue("0"));
                yield return new BrickCombination("Gruppentitel", "Fließtexte", ParseBrickSpaceValue("0"));
                yield return new BrickCombination("Gruppentitel", "Bild (ohne Titel)", ParseBrickSpaceValue("2"));
                yield return new BrickCombination("Gruppentitel", "Bild (mit Titel)", ParseBrickSpaceValue("0"));
                yield return new BrickCombination("Gruppentitel", "Trennlinie", ParseBrickSpaceValue("0"));
                yield return new BrickCombination("Gruppentitel", "Dok/Link/Tel", ParseBrickSpaceValue("1"));
                yield return new BrickCombination("Gruppentitel", "Checkbox", ParseBrickSpaceValue("2"));
                yield return new BrickCombination("Gruppentitel", "Unterseite", ParseBrickSpaceValue("2"));
                // Block for Gruppenende, written before the Gruppenanfang block although the
                // second labels put Gruppenanfang first. Only the pair with itself is "-" here.
                // Gruppenanfang and Trennlinie get "0" (None); Fließtexte, Bild (ohne Titel) and
                // Unterseite get "3" (Extended); Gruppentitel, Kastenbausteine, Bild (mit Titel),
                // Dok/Link/Tel and Checkbox get "2" (Medium).
                yield return new BrickCombination("Gruppenende", "Abschnitt/Seite", ParseBrickSpaceValue("5"));
                yield return new BrickCombination("Gruppenende", "Gruppentitel", ParseBrickSpaceValue("2"));
                yield return new BrickCombination("Gruppenende", "Gruppenanfang", ParseBrickSpaceValue("0"));
                yield return new BrickCombination("Gruppenende", "Gruppenende", ParseBrickSpaceValue("-"));
                yield return new BrickCombination("Gruppenende", "Kastenbausteine", ParseBrickSpaceValue("2"));
                yield return new BrickCombination("Gruppenende", "Fließtexte", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Gruppenende", "Bild (ohne Titel)", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Gruppenende", "Bild (mit Titel)", ParseBrickSpaceValue("2"));
                yield return new BrickCombination("Gruppenende", "Trennlinie", ParseBrickSpaceValue("0"));
                yield return new BrickCombination("Gruppenende", "Dok/Link/Tel", ParseBrickSpaceValue("2"));
                yield return new BrickCombination("Gruppenende", "Checkbox", ParseBrickSpaceValue("2"));
                yield return new BrickCombination("Gruppenende", "Unterseite", ParseBrickSpaceValue("3"));
                // Block for Gruppenanfang, the one with the most "-" codes: Abschnitt/Seite,
                // Gruppenanfang, Gruppenende and Unterseite all parse to NotSpecified. Only
                // Fließtexte and Checkbox get "2" (Medium); the other six get "0", so
                // Gruppenanfang followed by Bild (mit Titel) yields None.
                yield return new BrickCombination("Gruppenanfang", "Abschnitt/Seite", ParseBrickSpaceValue("-"));
                yield return new BrickCombination("Gruppenanfang", "Gruppentitel", ParseBrickSpaceValue("0"));
                yield return new BrickCombination("Gruppenanfang", "Gruppenanfang", ParseBrickSpaceValue("-"));
                yield return new BrickCombination("Gruppenanfang", "Gruppenende", ParseBrickSpaceValue("-"));
                yield return new BrickCombination("Gruppenanfang", "Kastenbausteine", ParseBrickSpaceValue("0"));
                yield return new BrickCombination("Gruppenanfang", "Fließtexte", ParseBrickSpaceValue("2"));
                yield return new BrickCombination("Gruppenanfang", "Bild (ohne Titel)", ParseBrickSpaceValue("0"));
                yield return new BrickCombination("Gruppenanfang", "Bild (mit Titel)", ParseBrickSpaceValue("0"));
                yield return new BrickCombination("Gruppenanfang", "Trennlinie", ParseBrickSpaceValue("0"));
                yield return new BrickCombination("Gruppenanfang", "Dok/Link/Tel", ParseBrickSpaceValue("0"));
                yield return new BrickCombination("Gruppenanfang", "Checkbox", ParseBrickSpaceValue("2"));
                yield return new BrickCombination("Gruppenanfang", "Unterseite", ParseBrickSpaceValue("-"));
                // Block for Kastenbausteine, with no "-" code. Gruppenende gets "0" (None) and
                // Bild (ohne Titel) gets "4" (Wide). The pair with itself, Bild (mit Titel) and
                // Trennlinie get "2"; the remaining six get "3". From this block through Checkbox,
                // Gruppenende as second label is always "0".
                yield return new BrickCombination("Kastenbausteine", "Abschnitt/Seite", ParseBrickSpaceValue("5"));
                yield return new BrickCombination("Kastenbausteine", "Gruppentitel", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Kastenbausteine", "Gruppenanfang", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Kastenbausteine", "Gruppenende", ParseBrickSpaceValue("0"));
                yield return new BrickCombination("Kastenbausteine", "Kastenbausteine", ParseBrickSpaceValue("2"));
                yield return new BrickCombination("Kastenbausteine", "Fließtexte", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Kastenbausteine", "Bild (ohne Titel)", ParseBrickSpaceValue("4"));
                yield return new BrickCombination("Kastenbausteine", "Bild (mit Titel)", ParseBrickSpaceValue("2"));
                yield return new BrickCombination("Kastenbausteine", "Trennlinie", ParseBrickSpaceValue("2"));
                yield return new BrickCombination("Kastenbausteine", "Dok/Link/Tel", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Kastenbausteine", "Checkbox", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Kastenbausteine", "Unterseite", ParseBrickSpaceValue("3"));
                // Block for Fließtexte. Gruppenende, Fließtexte itself and Trennlinie get "0"
                // (None), so two Fließtexte in a row parse to None. Kastenbausteine and Bild (mit
                // Titel) get "1" (Narrow), Dok/Link/Tel and Checkbox get "2" (Medium), and
                // Gruppentitel, Gruppenanfang, Bild (ohne Titel) and Unterseite get "3"
                // (Extended).
                yield return new BrickCombination("Fließtexte", "Abschnitt/Seite", ParseBrickSpaceValue("5"));
                yield return new BrickCombination("Fließtexte", "Gruppentitel", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Fließtexte", "Gruppenanfang", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Fließtexte", "Gruppenende", ParseBrickSpaceValue("0"));
                yield return new BrickCombination("Fließtexte", "Kastenbausteine", ParseBrickSpaceValue("1"));
                yield return new BrickCombination("Fließtexte", "Fließtexte", ParseBrickSpaceValue("0"));
                yield return new BrickCombination("Fließtexte", "Bild (ohne Titel)", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Fließtexte", "Bild (mit Titel)", ParseBrickSpaceValue("1"));
                yield return new BrickCombination("Fließtexte", "Trennlinie", ParseBrickSpaceValue("0"));
                yield return new BrickCombination("Fließtexte", "Dok/Link/Tel", ParseBrickSpaceValue("2"));
                yield return new BrickCombination("Fließtexte", "Checkbox", ParseBrickSpaceValue("2"));
                yield return new BrickCombination("Fließtexte", "Unterseite", ParseBrickSpaceValue("3"));
                // Block for first label Bild (ohne Beschr.). Checkbox and Unterseite get "4"
                // (Wide) and Bild (ohne Titel) gets "1" (Narrow). Gruppenende gets "0",
                // Kastenbausteine and Trennlinie get "2", and Gruppentitel, Gruppenanfang,
                // Fließtexte, Bild (mit Titel) and Dok/Link/Tel get "3".
                yield return new BrickCombination("Bild (ohne Beschr.)", "Abschnitt/Seite", ParseBrickSpaceValue("5"));
                yield return new BrickCombination("Bild (ohne Beschr.)", "Gruppentitel", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Bild (ohne Beschr.)", "Gruppenanfang", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Bild (ohne Beschr.)", "Gruppenende", ParseBrickSpaceValue("0"));
                yield return new BrickCombination("Bild (ohne Beschr.)", "Kastenbausteine", ParseBrickSpaceValue("2"));
                yield return new BrickCombination("Bild (ohne Beschr.)", "Fließtexte", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Bild (ohne Beschr.)", "Bild (ohne Titel)", ParseBrickSpaceValue("1"));
                yield return new BrickCombination("Bild (ohne Beschr.)", "Bild (mit Titel)", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Bild (ohne Beschr.)", "Trennlinie", ParseBrickSpaceValue("2"));
                yield return new BrickCombination("Bild (ohne Beschr.)", "Dok/Link/Tel", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Bild (ohne Beschr.)", "Checkbox", ParseBrickSpaceValue("4"));
                yield return new BrickCombination("Bild (ohne Beschr.)", "Unterseite", ParseBrickSpaceValue("4"));
                // Block for first label Bild (mit Beschr.). Trennlinie gets "1" (Narrow), both
                // Bild second labels get "2" (Medium) and Gruppenende gets "0". Every other second
                // label after Abschnitt/Seite gets "3" (Extended).
                yield return new BrickCombination("Bild (mit Beschr.)", "Abschnitt/Seite", ParseBrickSpaceValue("5"));
                yield return new BrickCombination("Bild (mit Beschr.)", "Gruppentitel", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Bild (mit Beschr.)", "Gruppenanfang", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Bild (mit Beschr.)", "Gruppenende", ParseBrickSpaceValue("0"));
                yield return new BrickCombination("Bild (mit Beschr.)", "Kastenbausteine", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Bild (mit Beschr.)", "Fließtexte", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Bild (mit Beschr.)", "Bild (ohne Titel)", ParseBrickSpaceValue("2"));
                yield return new BrickCombination("Bild (mit Beschr.)", "Bild (mit Titel)", ParseBrickSpaceValue("2"));
                yield return new BrickCombination("Bild (mit Beschr.)", "Trennlinie", ParseBrickSpaceValue("1"));
                yield return new BrickCombination("Bild (mit Beschr.)", "Dok/Link/Tel", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Bild (mit Beschr.)", "Checkbox", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Bild (mit Beschr.)", "Unterseite", ParseBrickSpaceValue("3"));
                // Block for Trennlinie, with four "0" (None) codes: Gruppenende, Kastenbausteine,
                // Bild (mit Titel) and Dok/Link/Tel. Gruppentitel and Checkbox get "1" (Narrow);
                // Gruppenanfang, Fließtexte and Trennlinie itself get "2" (Medium); Bild (ohne
                // Titel) and Unterseite get "3" (Extended).
                yield return new BrickCombination("Trennlinie", "Abschnitt/Seite", ParseBrickSpaceValue("5"));
                yield return new BrickCombination("Trennlinie", "Gruppentitel", ParseBrickSpaceValue("1"));
                yield return new BrickCombination("Trennlinie", "Gruppenanfang", ParseBrickSpaceValue("2"));
                yield return new BrickCombination("Trennlinie", "Gruppenende", ParseBrickSpaceValue("0"));
                yield return new BrickCombination("Trennlinie", "Kastenbausteine", ParseBrickSpaceValue("0"));
                yield return new BrickCombination("Trennlinie", "Fließtexte", ParseBrickSpaceValue("2"));
                yield return new BrickCombination("Trennlinie", "Bild (ohne Titel)", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Trennlinie", "Bild (mit Titel)", ParseBrickSpaceValue("0"));
                yield return new BrickCombination("Trennlinie", "Trennlinie", ParseBrickSpaceValue("2"));
                yield return new BrickCombination("Trennlinie", "Dok/Link/Tel", ParseBrickSpaceValue("0"));
                yield return new BrickCombination("Trennlinie", "Checkbox", ParseBrickSpaceValue("1"));
                yield return new BrickCombination("Trennlinie", "Unterseite", ParseBrickSpaceValue("3"));
                // Block for Dok/Link/Tel. Gruppentitel and Bild (ohne Titel) get "4" (Wide), the
                // pair with itself gets "1" (Narrow), and Gruppenende and Trennlinie get "0"
                // (None). The other six second labels after Abschnitt/Seite get "3" (Extended).
                yield return new BrickCombination("Dok/Link/Tel", "Abschnitt/Seite", ParseBrickSpaceValue("5"));
                yield return new BrickCombination("Dok/Link/Tel", "Gruppentitel", ParseBrickSpaceValue("4"));
                yield return new BrickCombination("Dok/Link/Tel", "Gruppenanfang", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Dok/Link/Tel", "Gruppenende", ParseBrickSpaceValue("0"));
                yield return new BrickCombination("Dok/Link/Tel", "Kastenbausteine", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Dok/Link/Tel", "Fließtexte", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Dok/Link/Tel", "Bild (ohne Titel)", ParseBrickSpaceValue("4"));
                yield return new BrickCombination("Dok/Link/Tel", "Bild (mit Titel)", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Dok/Link/Tel", "Trennlinie", ParseBrickSpaceValue("0"));
                yield return new BrickCombination("Dok/Link/Tel", "Dok/Link/Tel", ParseBrickSpaceValue("1"));
                yield return new BrickCombination("Dok/Link/Tel", "Checkbox", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Dok/Link/Tel", "Unterseite", ParseBrickSpaceValue("3"));
                // Block for Checkbox. It matches the Dok/Link/Tel block except at three second
                // labels: Trennlinie is "1" instead of "0", Dok/Link/Tel is "3" instead of "1",
                // and Checkbox is "2" instead of "3". The two blocks are separate rows, so
                // changing one leaves the other as it is.
                yield return new BrickCombination("Checkbox", "Abschnitt/Seite", ParseBrickSpaceValue("5"));
                yield return new BrickCombination("Checkbox", "Gruppentitel", ParseBrickSpaceValue("4"));
                yield return new BrickCombination("Checkbox", "Gruppenanfang", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Checkbox", "Gruppenende", ParseBrickSpaceValue("0"));
                yield return new BrickCombination("Checkbox", "Kastenbausteine", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Checkbox", "Fließtexte", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Checkbox", "Bild (ohne Titel)", ParseBrickSpaceValue("4"));
                yield return new BrickCombination("Checkbox", "Bild (mit Titel)", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Checkbox", "Trennlinie", ParseBrickSpaceValue("1"));
                yield return new BrickCombination("Checkbox", "Dok/Link/Tel", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Checkbox", "Checkbox", ParseBrickSpaceValue("2"));
                yield return new BrickCombination("Checkbox", "Unterseite", ParseBrickSpaceValue("3"));
                // Block for Unterseite, the only block after Gruppenanfang where Gruppenende is
                // "-" (NotSpecified). The pair with itself gets "0" (None) and Bild (ohne Titel)
                // gets "4" (Wide). Kastenbausteine, Bild (mit Titel) and Trennlinie get "2";
                // Gruppentitel, Gruppenanfang, Fließtexte, Dok/Link/Tel and Checkbox get "3".
                yield return new BrickCombination("Unterseite", "Abschnitt/Seite", ParseBrickSpaceValue("5"));
                yield return new BrickCombination("Unterseite", "Gruppentitel", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Unterseite", "Gruppenanfang", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Unterseite", "Gruppenende", ParseBrickSpaceValue("-"));
                yield return new BrickCombination("Unterseite", "Kastenbausteine", ParseBrickSpaceValue("2"));
                yield return new BrickCombination("Unterseite", "Fließtexte", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Unterseite", "Bild (ohne Titel)", ParseBrickSpaceValue("4"));
                yield return new BrickCombination("Unterseite", "Bild (mit Titel)", ParseBrickSpaceValue("2"));
                yield return new BrickCombination("Unterseite", "Trennlinie", ParseBrickSpaceValue("2"));
                yield return new BrickCombination("Unterseite", "Dok/Link/Tel", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Unterseite", "Checkbox", ParseBrickSpaceValue("3"));
                yield return new BrickCombination("Unterseite", "Unterseite", ParseBrickSpaceValue("0"));
            }
        }

        /// <summary>
        /// Matches the whole string exactly, so only the single characters "0" to "5" give a
        /// concrete spacing. For example, "4" gives Wide, while "-", "6", " 3" or an empty string
        /// fall through to NotSpecified.
        /// </summary>
        private static BrickSpaceEnum ParseBrickSpaceValue(string value)
        {
            switch (value)
            {
                case "0":
                    return BrickSpaceEnum.None;
                case "1":
                    return BrickSpaceEnum.Narrow;
                case "2":
                    return BrickSpaceEnum.Medium;
                case "3":
                    return BrickSpaceEnum.Extended;
                case "4":
                    return BrickSpaceEnum.Wide;
                case "5":
                    return BrickSpaceEnum.Huge;
                // A null value also lands here, since a string switch with no null case goes to
                // default.
                default:
                    return BrickSpaceEnum.NotSpecified;
            }
        }
    }
}

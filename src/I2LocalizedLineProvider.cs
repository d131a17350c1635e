/*
 * Supplies Yarn lines using the current I2 Localization language as the locale. Czech ("cs") is
 * read straight from the Yarn project's localization. For other languages an I2 term named
 * "yarn_proces/" plus the line ID is tried first, with the Yarn localization as the fallback when
 * that text is empty or whitespace.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Yarn;
using Yarn.Unity;
using Localization = Yarn.Unity.Localization;

public class I2LocalizedLineProvider : LineProviderBehaviour
{
    public override string LocaleCode => LocalizationManager.CurrentLanguageCode;

    public override LocalizedLine GetLocalizedLine(Yarn.Line line)
    {
        string text = string.Empty;

        if (LocaleCode == "cs")
        {
            text = YarnProject.GetLocalization(LocaleCode).GetLocalizedString(line.ID);
        }
        else
        {
            // Colons become underscores in the term name, so line ID "line:a1" looks up
            // "yarn_proces/line_a1".
            text = (string)(LocalizedString)("yarn_proces/" + line.ID.Replace(":", "_"));

            if (string.IsNullOrWhiteSpace(text))
            {
                text = YarnProject.GetLocalization(LocaleCode).GetLocalizedString(line.ID);
            }
        }
        
        return new LocalizedLine
        {
            TextID = line.ID,
            RawText = text,
            Substitutions = line.Substitutions,
            Metadata = YarnProject.lineMetadata.GetMetadata(line.ID),
        };
    }

    /// <inheritdoc/>
    public override void PrepareForLines(IEnumerable<string> lineIDs)
    {
  
    }
}

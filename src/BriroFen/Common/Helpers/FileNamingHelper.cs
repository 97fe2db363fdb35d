/*
 * Builds paths for saved output. It finds a free file name by numbering copies, turns a string
 * into a folder name by swapping characters from Path.GetInvalidPathChars, '/', '?', '*' and stray
 * colons for underscores, and builds an export folder path that falls back to a timestamp-and-user
 * name. The methods are independent, except that ExportFolderPath cleans its fallback name through
 * MakeLegalFolderName.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;



namespace BriroFen.Common.Helpers
{
    public class FileNamingHelper
    {
        /// <summary>
        /// Returns desiredFileName untouched when nothing exists there; otherwise it numbers copies
        /// in the same folder, counting up from 1 until a name is free. The extension is added
        /// after a dot, so it is passed without one: for an existing clip.avi and extension avi the
        /// first try is "clip (1).avi", then "clip (2).avi".
        /// </summary>
        public static string FindAvailableName(string desiredFileName, string extension)
        {
            if (!File.Exists(desiredFileName))
                return desiredFileName;
            string filename;
            var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(desiredFileName);
            var i = 1;
            do
            {
                filename = Path.Combine(Path.GetDirectoryName(desiredFileName), $"{fileNameWithoutExtension} ({i}).{extension}");
                i++;
            } while (File.Exists(filename));

            return filename;
        }

        /// <summary>
        /// converts/cleans a string into a potentially valid folder name
        /// </summary>
        /// <param name="folderName"></param>
        /// <returns></returns>
        public static string MakeLegalFolderName(string folderName)
        {
            string legalFolderName = folderName;
            List<char> invalidCharacterList = Path.GetInvalidPathChars().ToList();
            invalidCharacterList.Add('/');
            invalidCharacterList.Add('?');
            invalidCharacterList.Add('*');
            var invalidCharacters = invalidCharacterList.ToArray();

            int invalidCharacterIndex = legalFolderName.IndexOfAny(invalidCharacters);
            while (invalidCharacterIndex > -1)
            {
                // Replace swaps every occurrence of the found character at once, so each pass
                // removes one distinct invalid character, and the loop ends when IndexOfAny finds
                // none.
                legalFolderName = legalFolderName.Replace(legalFolderName[invalidCharacterIndex], '_');
                invalidCharacterIndex = legalFolderName.IndexOfAny(invalidCharacters);
            }

            // Colons are replaced from the right until the last one left sits at index 1, which
            // keeps a drive prefix: "C:\a:b" becomes "C:\a_b", while a colon at index 0 before it
            // would stay.
            invalidCharacterIndex = legalFolderName.LastIndexOf(':');
            while (invalidCharacterIndex > -1 && invalidCharacterIndex != 1)
            {
                legalFolderName = legalFolderName.Remove(invalidCharacterIndex, 1).Insert(invalidCharacterIndex, "_");
                invalidCharacterIndex = legalFolderName.LastIndexOf(':');
            }
            return legalFolderName;
        }

        /// <summary>
        /// Creates a filepath
        /// </summary>
        /// <param name="description"></param>
        /// <param name="name"></param>
        /// <param name="exported"></param>
        /// <param name="user"></param> 
        /// <returns></returns>
        public static string ExportFolderPath(string description, string name, System.DateTime exported, string user)
        {
            // A blank or whitespace name becomes the export time, with hyphens in the time part,
            // plus the user, cleaned of illegal characters; a given name and the description are
            // combined as they are, without cleaning.
            if (string.IsNullOrWhiteSpace(name))
            {
                return Path.Combine(description, FileNamingHelper.MakeLegalFolderName(exported.ToString("yyyy-MM-dd HH-mm-ss") + " " + user));
            }
            else
            {
                return Path.Combine(description, name);
            }
        }
    }
}

/*
 * Recases text according to a CapitalizationType, and title case is the involved path. For title
 * case, ReplaceWords walks the text, cuts it at whitespace and hands each word, with a
 * first-or-last flag, to a callback defined in ToTitleCase. That callback leaves words that look
 * like emails, URLs, paths, filenames or mixed case as they are, and splits hyphenated and slashed
 * words. It lowercases listed minor words in mid positions, and keeps the last recased word in a
 * captured variable so a word after a colon is capitalized. Capitalize does the actual recasing.
 */
using Pro.Common.Strings;
using Pro.Localization;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Pro.Text
{
    public static class CapitalizationHelper
    {
        /// <summary>
        /// None and SmallCaps return the text unchanged. StartCase lowercases everything first and
        /// then lets the current culture's TextInfo capitalize each word, so "the END" becomes "The
        /// End". TitleCase applies the minor-word rules below, and any other value throws
        /// NotSupportedException.
        /// </summary>
        public static string CapitalizeText(this CapitalizationType type, string text)
        {
            switch (type)
            {
                case CapitalizationType.None:
                case CapitalizationType.SmallCaps:
                    return text;
                case CapitalizationType.AllCaps:
                    return text.ToUpper(CultureInfo.InvariantCulture);
                case CapitalizationType.TitleCase:
                    return ToTitleCase(text);
                case CapitalizationType.StartCase:
                    return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(text.ToLower(CultureInfo.InvariantCulture));
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Uppercases the first letter-like character at the string start or after ., ? or ! plus
        /// whitespace; inside one word only the start matches, so "e.g." becomes "E.g.".
        /// </summary>
        private static readonly Regex _sentenceCaseRegex = new Regex(@"(?:[\.\?\!]\s+|^)([^\s\.\?\!])", RegexOptions.Compiled);
        /// <summary>
        /// Matches any of the four dash characters; only the first one found in a word is used for
        /// splitting.
        /// </summary>
        private static readonly Regex _hyphenPattern = new Regex(@"[-‑–—]", RegexOptions.Compiled);
        /// <summary>
        /// Loose check matched anywhere in the word: some text, @, more text, a dot and at least
        /// two further characters.
        /// </summary>
        private static readonly Regex _emailPattern = new Regex(@".+@.+\..+.", RegexOptions.Compiled);
        /// <summary>
        /// Matches a leading run of /segment parts made of word characters and dots, such as
        /// /usr/bin; the end is not anchored.
        /// </summary>
        private static readonly Regex _filePathPattern = new Regex(@"^(\/[\w.]+)+", RegexOptions.Compiled);
        /// <summary>
        /// Whole word of word characters, a dot and a one- to three-character extension:
        /// "notes.txt" matches, "notes.docx" does not.
        /// </summary>
        private static readonly Regex _filenamePattern = new Regex(@"^\w+\.\w{1,3}$", RegexOptions.Compiled);
        /// <summary>
        /// Matches a lowercase run followed by an uppercase letter anywhere in the word, as in
        /// "camelCase", so such words keep their casing.
        /// </summary>
        private static readonly Regex _internalCapitalPattern = new Regex(@"(?![-‑–—])[a-z]+[A-Z].*", RegexOptions.Compiled);
        private static readonly Regex _specialWord = new Regex(@"[A-Z\W]+['][s]|[qQ]+&[aA]", RegexOptions.Compiled);

        /// <summary>
        /// Minor words kept lowercase in the middle of a title; matching ignores case but not
        /// attached punctuation, so "and," is not treated as minor.
        /// </summary>
        private static readonly List<string> _allowLowerCase = new List<string>
        {
            "a", "an", "and", "at", "but", "by", "for", "in", "nor", "of",
            "on", "or", "so", "the", "to", "up", "yet", "v", "v.", "vs", "vs.",
        };

        /// <summary>
        /// Leading characters that Capitalize steps over so the letter after them gets capitalized,
        /// e.g. "(hello" becomes "(Hello".
        /// </summary>
        private static readonly List<string> _containers = new List<string>
        {
            "(", "{", "\"", "'", "_", "“", "‘"
        };

        private static string ToTitleCase(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            // Captured by the callback and updated only after a word is recased, so words returned
            // by the early exit do not update it.
            string prevWord = string.Empty;

            return ReplaceWords(text, (word, isFirstOrLast) =>
            {
                // A minor word right after a word ending in ":" is capitalized: "Part One: the
                // End" becomes "Part One: The End".
                bool startsWithColon = !string.IsNullOrEmpty(prevWord) && prevWord.ToCharArray().Last() == ':';

                if (IsEmail(word) || IsUrl(word) || IsFilePath(word) || IsFilename(word) ||
                    HasInternalCapital(word) || IsSpecialWord(word))
                {
                    return word;
                }

                // Each part is capitalized unless it is a minor word, which keeps its own casing
                // here instead of being lowercased: "state-of-the-art" becomes "State-of-the-Art".
                var hyphenMatch = _hyphenPattern.Match(word);
                if (hyphenMatch.Success)
                {
                    var words = new List<string>();

                    // Splits only on the dash character found first, so other dash kinds stay
                    // inside the parts.
                    foreach (string innerWord in word.Split(hyphenMatch.Value.ToCharArray()))
                    {
                        if (ShouldAllowLowerCase(innerWord))
                        {
                            words.Add(innerWord);
                        }
                        else
                        {
                            words.Add(Capitalize(innerWord));
                        }
                    }

                    word = string.Join(hyphenMatch.Value, words);
                }
                else if (word.Contains("/"))
                {
                    // Every slash part is capitalized, minor or not: "and/or" becomes "And/Or".
                    word = string.Join("/", word.Split('/').Select(w => Capitalize(w)));
                }
                else if (isFirstOrLast)
                {
                    // First and last words are capitalized here even when they are minor words.
                    word = Capitalize(word);
                }
                else if (!startsWithColon && ShouldAllowLowerCase(word))
                {
                    word = word.ToLower(CultureInfo.InvariantCulture);
                }
                else
                {
                    word = Capitalize(word);
                }

                prevWord = word;
                return word;
            });
        }

        /// <summary>
        /// Scans for runs of non-whitespace, passes each run to the callback and splices the result
        /// back at the same start index, so the whitespace between words is kept. The flag is true
        /// for the first run and for a run that reaches the end of the text. A final run followed
        /// by trailing whitespace is handled inside the loop, so it is flagged only if it is also
        /// the first.
        /// </summary>
        private static string ReplaceWords(string text, Func<string, bool, string> handleWordCallback)
        {
            bool isFirstOrLast = true;
            int startIndex = -1;

            void processWord(int endIndex) {
                // The end index passed is that of the word's last character, i - 1 or text.Length
                // - 1.
                string word = StringExtensions.SubstringRange(text, startIndex, endIndex);
                string newWord = handleWordCallback(word, isFirstOrLast);
                // Reassigns text, so the loop keeps scanning the updated string.
                text = text.Remove(startIndex, word.Length).Insert(startIndex, newWord);
            }

            for (int i = 0; i < text.Length; i++)
            {
                if (!char.IsWhiteSpace(text[i]))
                {
                    if (startIndex == -1)
                    {
                        startIndex = i;
                    }
                }
                else if (startIndex != -1)
                {
                    processWord(i - 1);
                    //Done processing word
                    isFirstOrLast = false;
                    // Marks that no word is open until the next non-whitespace character.
                    startIndex = -1;
                }
            }

            //Processes the last word in this way since there are cases where the text is entered 
            //via the app's UI and saved without losing focus from the text box. The last word won't 
            //be updated because it is only handled when a whitespace is found.
            isFirstOrLast = true;
            if (startIndex != -1)
            {
                processWord(text.Length - 1);
            }

            return text;
        }

        /// <summary>
        /// Lowercases the whole word first, so "HELLO" becomes "Hello". Leading container
        /// characters are peeled off recursively, so "“(TEST" becomes "“(Test".
        /// </summary>
        private static string Capitalize(string word)
        {
            word = word.ToLower(CultureInfo.InvariantCulture);
            if (word.Length == 0)
            {
                return word;
            }

            char firstChar = word[0];

            if (_containers.Contains(firstChar.ToString()))
            {
                if (word.Length == 1)
                {
                    // A lone container character has nothing to capitalize and is returned as is.
                    return word;
                }

                return firstChar + Capitalize(word.Substring(1));
            }

            return _sentenceCaseRegex.Replace(word,
                s => s.Value.ToUpper(CultureInfo.InvariantCulture));
        }

        private static bool ShouldAllowLowerCase(string word)
        {
            return _allowLowerCase.Contains(word.ToLower(CultureInfo.InvariantCulture));
        }

        private static bool IsEmail(string word)
        {
            return _emailPattern.IsMatch(word);
        }

        private static bool IsUrl(string word)
        {
            try
            {
                // Only absolute http and https URIs count; other schemes fall through to the
                // remaining checks.
                return Uri.TryCreate(word, UriKind.Absolute, out Uri uri) &&
                  (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
            }
            catch
            {
                return false;
            }
        }

        private static bool IsFilePath(string word)
        {
            return _filePathPattern.IsMatch(word);
        }

        private static bool IsFilename(string word)
        {
            return _filenamePattern.IsMatch(word);
        }

        private static bool HasInternalCapital(string word)
        {
            return _internalCapitalPattern.IsMatch(word);
        }

        /// <summary>
        /// Ignore URI, filepath, email, full name and organization case-handling since span styles support this better
        /// ex. Mary Anne's; Q&A
        /// </summary>
        private static bool IsSpecialWord(string word)
        {
            return _specialWord.IsMatch(word);
        }
    }
}

/*
 * Models pattern pieces that are matched against literal content pieces. A Reg holds either a
 * compiled ECMAScript regex, optionally with a literal copy of its token, or only literal content.
 * Flags record whether a piece may still be modified and whether it is an end point, and a
 * count-limit list is carried along for the caller. RegUnit builds the pattern form and
 * ContentUnit the literal form; IsMatch tests one piece's regex against another piece's content.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
namespace Obnevio.Mobile.Core.ViewModel.Metadata
{
    public class Reg
    {
        private string content;
        private Regex rex;
        private bool canBeModify;
        private bool endPoint = false;
        /// <summary>
        /// Empty unless the limit constructor replaces it with the caller's list, which is stored
        /// by reference rather than copied.
        /// </summary>
        private List<int> countLimit = new List<int>();

        /// <summary>
        /// Leaves both regex and content null and canBeModify false.
        /// </summary>
        public Reg()
        {
            content = null;
            rex = null;
        }

        /// <summary>
        /// The token must be non-empty, since its first character is read. A non-modifiable token
        /// is also kept as content with one leading backslash removed, e.g. the token \. is stored
        /// as the content "." (a single period).
        /// </summary>
        public Reg(bool modify, string token)
        {
            rex = new Regex(token, System.Text.RegularExpressions.RegexOptions.ECMAScript);
            canBeModify = modify;
            if (!modify)
            {
                if (token[0] == '\\')
                {
                    content = token.Substring(1);
                }
                else
                {
                    content = token;
                }
            }
        }

        public Reg(bool modify, string token, List<int> limit)
        {
            rex = new Regex(token, System.Text.RegularExpressions.RegexOptions.ECMAScript);
            canBeModify = modify;
            countLimit = limit;
            if (!modify)
            {
                if (token[0] == '\\')
                {
                    content = token.Substring(1);
                }
                else
                {
                    content = token;
                }
            }
        }

        /// <summary>
        /// Content only, with no regex: such an instance can be passed to IsMatch, but calling
        /// IsMatch or IsMatchRoot on it dereferences a null regex.
        /// </summary>
        public Reg(String str, bool modify)
        {
            content = new string(str.ToCharArray());
            rex = null;
            canBeModify = modify;
        }

        public String GetContent()
        {
            return content;
        }

        public List<int> GetCountLimit()
        {
            return countLimit;
        }

        public bool CanBeModify()
        {
            return canBeModify;
        }

        public void SwitchModifyToFalse()
        {
            canBeModify = false;
        }

        public void SetEndPoint()
        {
            endPoint = true;
        }

        public bool CheckEndPoint()
        {
            return endPoint;
        }

        /// <summary>
        /// Unanchored search: the pattern matches anywhere in the other piece's content unless the
        /// pattern anchors itself.
        /// </summary>
        public bool IsMatch(Reg testReg)
        {
            return rex.IsMatch(testReg.GetContent());
        }

        /// <summary>
        /// Cuts the pattern at its last '{' to drop the trailing quantifier, e.g. [0-9]{2,4}
        /// becomes [0-9], and then matches that root. The pattern has to contain a '{' for the cut
        /// to succeed.
        /// </summary>
        public bool IsMatchRoot(Reg testReg)
        {
            string result = rex.ToString();
            int pos = result.LastIndexOf('{');
            string temp = result.Substring(0, pos);
            Regex curRex = new Regex(temp, System.Text.RegularExpressions.RegexOptions.ECMAScript);

            return curRex.IsMatch(testReg.GetContent());
        }
    }

    public class RegUnit : Reg
    {
        public RegUnit(string str, bool Modify) : base(Modify, str)
        {
        }

        public RegUnit(string str, bool Modify, List<int> countLimit) : base(Modify, str, countLimit)
        {
        }
    }

    public class ContentUnit : Reg
    {
        public ContentUnit(string str, bool Modify) : base(str, Modify)
        {
        }
    }
}

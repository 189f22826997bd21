using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Network.PAForms;
using Obnevio.Mobile.Core.Resources;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// This class is from RWS, serialized data of a user using DataContractSerializer. 
    /// </summary>
    [DataContract(Namespace = "", Name = "user")]
    public class UserDC : TaskCountDC
    {
        [DataMember(Name = "id")]
        public Int32 ID { get; set; }
        /// <summary>
        /// User's full name that displayed on the top of the screen;
        /// </summary>
        [DataMember(Name = "fullName")]
        public string FullName { get; set; }
        /// <summary>
        /// User's display name;
        /// </summary>
        [DataMember(Name = "displayName")]
        public string DisplayName { get; set; }
        /// <summary>
        /// This is the user name "Administrator" that were shown on the task detail page.
        /// </summary>
        [DataMember(Name = "sid")]
        public string Sid { get; set; }
        [DataMember(Name = "email")]
        public string Email { get; set; }
        [DataMember(Name = "drafts")]
        public List<DraftDC> Drafts { get; set; }
        [DataMember(Name = "teams")]
        public List<TeamDC> Teams { get; set; }
        [DataMember(Name = "avatar")]
        public string Avatar { get; set; }
        [DataMember(Name = "avatarCompressed1")]
        public string AvatarCompressed1 { get; set; }
        [DataMember(Name = "avatarCompressed2")]
        public string AvatarCompressed2 { get; set; }
        [DataMember(Name = "userType")]
        public UserType UserType { get; set; }
        [DataMember(Name = "isActivated")]
        public bool? IsActivated { get; set; }

        /// <summary>
        /// Sum of current task counts including owned and only available
        /// </summary>
        public int TotalTaskCount
        {
            get
            {
                // Null counts are treated as zero, so a user with neither count set reports 0
                // rather than throwing.
                return MyTaskAvailableCount.GetValueOrDefault() + MyTaskOwnedCount.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Gets the user name short version.
        /// </summary>
        /// <value>The name of the short.</value>
        public string ShortName
        {
            get
            {
                // A display name that is null, empty or only whitespace falls back to the full
                // name, which may itself be null.
                if (!string.IsNullOrWhiteSpace(DisplayName))
                {
                    return DisplayName;
                }
                return FullName;
            }
        }

        /// <summary>
        /// Gets the name of the long.
        /// </summary>
        /// <value>The name of the long.</value>
        public string LongName
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(DisplayName))
                {
                    // With a display name "Al" and full name "Alan Smith" this yields "Al (Alan
                    // Smith)".
                    return $"{DisplayName} ({FullName})";
                }
                return FullName;
            }
        }

        /// <summary>
        /// Accepts a UserDC or a Team; any other object, including null, yields an empty string
        /// rather than failing.
        /// </summary>
        public static string GetName(object userOrTeam)
        {
            if (userOrTeam is UserDC)
            {
                return ((UserDC)userOrTeam).ShortName;
            }
            if (userOrTeam is Team)
            {
                return ((Team)userOrTeam).Name;
            }
            return "";
        }

        /// <summary>
        /// Format User List. Only first four names will be showed. 
        /// </summary>
        /// <param name="users"></param>
        /// <returns></returns>
        public static string FormatUserList(List<object> users)
        {
            if (users == null || users.Count == 0)
            {
                return "";
            }
            // Only UserDC and Team entries are named, so other objects are dropped before
            // counting; the caller's list is not modified because a new list is assigned.
            users = users.Where(obj => obj is UserDC || obj is Team).ToList();
            if (users.Count == 0)
            {
                return "";
            }

            string assignees = "";
            assignees += GetName(users[0]);

            if (users.Count == 1)
            {
                return assignees;
            }

            // connector
            if (users.Count == 2)
            {
                // Two names are joined with " & ", as in "Ann & Bob"; longer lists use commas
                // until the last connector.
                assignees += " & ";
            }
            else
            {
                assignees += ", ";
            }

            assignees += GetName(users[1]);

            if (users.Count == 2)
            {
                return assignees;
            }

            // connector
            if (users.Count == 3)
            {
                // Three names read "Ann, Bob & Cy".
                assignees += " & ";
            }
            else
            {
                assignees += ", ";
            }

            assignees += GetName(users[2]);

            if (users.Count == 3)
            {
                return assignees;
            }

            // From four entries on, only three names are shown and the rest are summarised, as in
            // "Ann, Bob, Cy & one other" or "... & others" for five or more.
            assignees += " & ";

            if (users.Count == 4)
            {
                assignees += Strings.UI_ONE_OTHER;
            }
            else
            {
                assignees += Strings.UI_OTHERS;
            }
            return assignees;
        }

        /// <summary>
        /// Filter out team and user data from Json objects. 
        /// </summary>
        /// <param name="list"></param>
        public static void FilterJObjectForUserTeam(List<object> list)
        {
            // Replaces JObject items in place, so the list must be mutable and not shared with a
            // reader iterating it; non-JObject items are left untouched.
            for (int i = 0; i < list.Count; i++)
            {
                object obj = list[i];
                if (obj is JObject)
                {
                    // The presence of a "sid" key is what marks the object as a user; anything
                    // else is read as a team.
                    if (((JObject)obj)["sid"] != null)
                    {
                        UserDC user = ((JObject)obj).ToObject<UserDC>();
                        list[i] = user;
                    }
                    else
                    {
                        // call ToObject
                        Team team = new Team { FormTeamDC = ((JObject)obj).ToObject<TeamDC>() };
                        list[i] = team;
                    }
                }
            }
        }
    }
}

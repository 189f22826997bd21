/*
 * Plain data object for a login result: a logged-in flag, several cookie and identity strings, and
 * a cookie list, exposed through the IFormServerDC and IHasLoggedInDC interfaces.
 */
using System;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Network;

namespace Obnevio.Mobile.Core.Operation
{
	public class FormsLoginParam : IFormServerDC, IHasLoggedInDC
	{
		public bool LoggedIn { get; set; }

		public string AuthCookie { get; set; }

		public string GroupAuthCookie { get; set; }

		public string Version { get; set; }

		public string SessionCookie { get; set; }

		public string DisplayName { get; set; }

		public string Email { get; set; }

		public string FullName { get; set; }

		public string Sid { get; set; }

		/// <summary>
		/// Cookies has no initializer, so it stays null until a caller assigns a list.
		/// </summary>
		public List<FormServerCookieEntry> Cookies { get; set; }
	}
}

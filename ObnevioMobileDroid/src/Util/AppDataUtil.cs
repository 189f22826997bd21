/*
 * Implements IAppDataUtil for Android with no stored file info. Remove, add, update and refresh do
 * nothing, and GetFileInfo always returns null.
 */
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.Exceptions;

namespace Obnevio.Mobile.Droid.Util
{
	public class AppDataUtil : IAppDataUtil
	{
		public void RemoveFileInfo(string repo, int id)
		{
		}
		public void AddOrUpdateFileInfo(string repo,COFileinfo fileinfo)
		{
		}
        public void Refresh()
        {

        }

		public COFileinfo GetFileInfo(string repo, int id)
		{
			return null;
		}
	}
}

/*
 * Declares an empty Java-bound object type and an abstract Android base over BaseIndexUtil.
 * Neither adds members, and the protected constructor only forwards to the base.
 */
using System;
using Java.Lang;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android;
using Android.App.Admin;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Android.Gms.Location.Places;
using Android.OS;
using MvvmCross.Binding.Attributes;
using Android.App;
using Android.Content;
using MvvmCross;
using Obnevio.Mobile.Core.Util;
using MvvmCross.Exceptions;

namespace Obnevio.Mobile.Droid.Util
{
	public class BaseAppIndexUtilObject : Java.Lang.Object { }
	public abstract class BaseAppIndexUtil : BaseIndexUtil
	{
		protected BaseAppIndexUtil() : base() { }
	}
}

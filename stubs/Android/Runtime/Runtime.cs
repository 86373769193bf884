// Stand-in for the Android platform: Android.Runtime (binding attributes and the resource id hook).
using System;

namespace Android.Runtime
{
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public sealed class GeneratedEnumAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor | AttributeTargets.Field)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name) { Name = name; }
		public RegisterAttribute(string name, string signature, string connector) { Name = name; }
		public string Name { get; private set; }
	}

	// The app's Resource class calls this from its static constructors; ids here are fixed constants.
	public static class ResourceIdManager
	{
		public static void UpdateIdValues() { }
	}
}

namespace FacebookMonoDroid
{
	// Stand-in for the Facebook library's resource class, which the app's Resource.designer.cs fills.
	public partial class Resource
	{
		public partial class String
		{
			public static int library_name;
		}
	}
}

// Stand-in for the ZennoRio data cloud server: IZennoRioDataCloudService, each call checked and handed to Ops.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.ServiceModel;
using DorteTro;

namespace CloudService
{
	public class Dispatch : DispatchProxy
	{
		static readonly Dictionary<string, MethodInfo> handlers = typeof(Ops).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
			.Where(m => typeof(IZennoRioDataCloudService).GetMethod(m.Name) != null).ToDictionary(m => m.Name);
		// Called before anyone is signed in: they check the credentials they carry themselves.
		static readonly HashSet<string> open = new HashSet<string> { "RegisterNewUser", "UsernameAvailable", "ValidateUser", "GetRegisteredUser" };
		// The server's reference lists: the app asks for them with an empty username too.
		static readonly HashSet<string> shared = new HashSet<string> { "GetAccountTypesByDate", "GetUserTypes", "GetCountries", "GetBizCategories",
			"GetAvailableProducts", "GetPartnerCategoriesByDate", "GetPartnerTypesByDate", "GetHandShakeTypesByDate", "GetPartnerDetailsByDate",
			"GetActivities", "GetScoutingCategoriesByDate", "GetScoutingCategoriesTypeByDate", "GetCropsByDate" };

		Ops ops;

		public static IZennoRioDataCloudService Create(Ops ops)
		{
			foreach (var h in handlers.Values)
			{
				var m = typeof(IZennoRioDataCloudService).GetMethod(h.Name);
				var p = m.GetParameters().Select(x => x.ParameterType).ToArray();
				if (m.ReturnType != h.ReturnType || p.Length < 3 || p[0] != typeof(string) || p[1] != typeof(string) || p[2] != typeof(int)
					|| !p.Skip(3).SequenceEqual(h.GetParameters().Select(x => x.ParameterType)))
					throw new InvalidOperationException("Ops." + h.Name + " does not match the contract.");
			}
			var d = Create<IZennoRioDataCloudService, Dispatch>();
			((Dispatch)(object)d).ops = ops;
			return d;
		}

		protected override object Invoke(MethodInfo method, object[] args)
		{
			MethodInfo h;
			if (!handlers.TryGetValue(method.Name, out h))
				throw new FaultException("The ZennoRio cloud stand-in does not offer " + method.Name + ".");
			lock (ops)
			{
				var user = (string)args[0];
				ops.Caller = ops.Login(user, (string)args[1]);
				if (ops.Caller == null && !open.Contains(h.Name) && !(shared.Contains(h.Name) && string.IsNullOrEmpty(user)))
					throw new FaultException("Unknown username or wrong password.");
				try
				{
					return h.Invoke(ops, args.Skip(3).ToArray());
				}
				catch (TargetInvocationException e)
				{
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
					throw;
				}
			}
		}
	}
}

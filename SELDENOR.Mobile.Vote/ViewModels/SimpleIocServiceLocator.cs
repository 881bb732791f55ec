using System;
using System.Collections.Generic;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

namespace SELDENOR.Mobile.Vote.ViewModels
{
	/// <summary>
	/// Lets ServiceLocator.Current (used by the core view models) resolve from SimpleIoc.Default,
	/// which does not implement the CommonServiceLocator interface itself.
	/// </summary>
	public class SimpleIocServiceLocator : ServiceLocatorImplBase
	{
		public static readonly SimpleIocServiceLocator Instance = new SimpleIocServiceLocator();

		protected override object DoGetInstance(Type serviceType, string key)
		{
			return key == null ? SimpleIoc.Default.GetInstance(serviceType) : SimpleIoc.Default.GetInstance(serviceType, key);
		}

		protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
		{
			return SimpleIoc.Default.GetAllInstances(serviceType);
		}
	}
}

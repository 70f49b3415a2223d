// Stand-in for the studio's in-app purchase library: the sale hook. A local sale (SaleCurrencyPremiumBase and its
// [IAPSaleName] subclasses) derives from IAPSale; IAPManager finds the named sales, asks them whether they should run
// in process_sales and switches the store's offers to their sale prices while one is active.
using System;
using UnityEngine;

public interface IIAPSale
{
}

[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class IAPSaleNameAttribute : Attribute
{
	public string Name { get; private set; }

	public IAPSaleNameAttribute(string name)
	{
		Name = name;
	}
}

public abstract class IAPSale : MonoBehaviour, IIAPSale
{
	#region Overridables

	public abstract bool should_activate();
	protected abstract void activate_internal();
	protected abstract void deactivate_internal();

	#endregion

	#region IAPManager

	internal void activate()
	{
		activate_internal();
	}

	internal void deactivate()
	{
		deactivate_internal();
	}

	#endregion
}

using System.Collections.Generic;
using System;

/// <summary>
/// Record of one spend, emitted after the balance has already been debited.
/// </summary>
public class FundsSpent
{
	public Big.BigDouble amount;
	public CurrencyType c;
	public string SpendType;

	public FundsSpent(Big.BigDouble a, CurrencyType ct, string reason)
	{
		this.amount = a;
		this.c = ct;
		this.SpendType = reason;
	}

	/// <summary>
	/// Flattens the spend into string pairs; any failure is recorded under "Error" instead of being
	/// thrown.
	/// </summary>
	public Dictionary<string, string> asDictionary()
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();

		try
		{
			dictionary.Add("Amount", this.amount.ToString());
			dictionary.Add("Currency", this.c.ToString());
			dictionary.Add("SpendType", this.SpendType);
		}
		catch (Exception ex)
		{
			dictionary.Add("Error", ex.Message);
		}

		return dictionary;
	}
}

/*
 * Records one payment with its amount, currency and reason, and turns it into string pairs for
 * reporting.
 */
using System.Collections.Generic;
using System;

public class FundsSpent
{
	public Big.BigDouble amount;
	public CurrencyType currency;
	public string SpendType;

	public FundsSpent(Big.BigDouble amount, CurrencyType currency, string reason)
	{
		this.amount = amount;
		this.currency = currency;
		this.SpendType = reason;
	}

	public Dictionary<string, string> asDictionary()
	{
		Dictionary<string, string> fields = new Dictionary<string, string>();

		// If a conversion throws, an Error entry is added and the entries made before it stay.
		try
		{
			fields.Add("Amount", this.amount.ToString());
			fields.Add("Currency", this.currency.ToString());
			fields.Add("SpendType", this.SpendType);
		}
		catch (Exception ex)
		{
			fields.Add("Error", ex.Message);
		}

		return fields;
	}
}

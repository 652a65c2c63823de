/*
 * Decides whether an action identified by p_ID may happen now, using two saved values per ID: a
 * refusal counter "uqc_" and a timestamp "uql_". A call succeeds only after p_minCount refusals
 * and once p_minMins minutes have passed since the stored time. A success resets the counter and
 * stamps the current time.
 */
using UnityEngine;
using System;


public static class UserQuery
{
    public static bool Query(string p_ID)
    {
	   return Query(p_ID, 0, 0f);
    }

    public static bool Query(string p_ID, int p_minCount)
    {
	   return Query(p_ID, p_minCount, 0f);
    }

    public static bool Query(string p_ID, float p_minMins)
    {
	   return Query(p_ID, 0, p_minMins);
    }

    public static bool Query(string p_ID, int p_minCount, float p_minMins)
    {
	   DateTime lastQuery = SaveGameData.GetDateTime("uql_" + p_ID, DateTime.MinValue);

	   // Always perform a min time check
	   if (p_minMins > 0)
	   {
		  DateTime now = DateTime.Now;
		  // The first timed query stamps the current time, so the wait counts from that call.
		  if (lastQuery == DateTime.MinValue)
		  {
			 SaveGameData.SetDateTime("uql_" + p_ID, now);
			 lastQuery = now;
		  }
	   }

	   // Try not to query, if that fails, try to query time.
	   if (p_minCount > 0)
	   {
		  int counter = SaveGameData.GetInt("uqc_" + p_ID, 0);
		  if (counter < p_minCount)
		  {
			 // Example with p_minCount 3: calls one to three return false while the counter goes
			 // from 0 to 3, and the fourth call passes this check.
			 SaveGameData.SetInt("uqc_" + p_ID, (counter + 1));
			 return false;
		  }
	   }

	   // A time failure leaves the counter at its limit, so later calls go straight to the time
	   // check.
	   if (p_minMins > 0 && lastQuery.AddMinutes(p_minMins) > DateTime.Now)
	   {
		  return false;
	   }

	   // Success
	   SaveGameData.SetInt("uqc_" + p_ID, 0);
	   SaveGameData.SetDateTime("uql_" + p_ID, DateTime.Now);
	   return true;
    }

}

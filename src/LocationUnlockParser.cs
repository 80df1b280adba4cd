/*
 * Loads the "location_unlocks" TSV resource and turns each data row into a LocationUnlock. The
 * tier requirement is built by joining the letter and star columns into a TierID enum name.
 * Required columns go through the row's error callback, while optional columns fall back to empty
 * strings or a "noneX1" reward.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class LocationUnlockParser {
	
	public static List<LocationUnlock> parse(){
		var lines = TSVParser.parser.parseResource ("location_unlocks");

		// The first row is a header and is skipped.
		var relevant = lines.Skip (1);
		
		return relevant.Select (line => {
				var parsed = new LocationUnlock();
				parsed.LetterReq = line.asString(0, line.toError<string>());
				parsed.StarReq = line.asInt(1, line.toError<int>());
				// For example, letter "B" and star 3 parse the enum member named "B3". Enum.Parse
				// throws if no such member exists.
				parsed.TierReq = (TierID)System.Enum.Parse(typeof(TierID), parsed.LetterReq + parsed.StarReq);
				parsed.Location = line.asString(2, _ => string.Empty);
				parsed.FemaleClothID = line.asString(3, _ => string.Empty);
				parsed.MaleClothID = line.asString(4, _ => string.Empty);
				parsed.GemReward = Reward.parseReward(line.asString(5, _ => "noneX1"));
				parsed.LocKey = line.asString(6, _ => string.Empty);
				return parsed;		
			}
		).ToList();
	}
}

public class LocationUnlock {
	public TierID TierReq;
	public string LetterReq;
	public int StarReq;
	public string Location;
	public string FemaleClothID;
	public string MaleClothID;
	public string LocKey;
	public Reward GemReward;

	/// <summary>
	/// Sentinel that MapService returns when no later tier unlock has a location.
	/// </summary>
	public static LocationUnlock EMPTY_LOCATION = new LocationUnlock{Location = "EMPTY"};
}

/*
 * Builds one CycledMilestone for each slot from 1 to Economies.SlotAmount. The fixed milestones
 * come from "initial_milestones", reading that slot's booster column, and are followed by an
 * endless run of boosters from "milestonecycle". MilestonesExt queries that ascending sequence by
 * level, and Booster parses "TypeXmultiplier" text.
 */
using System.Collections.Generic;
using System.Linq;
using Zenject;
using UniRx;

public class MilestoneParser {
	[Inject]
	private GameSettings settings;
    public Dictionary<int, CycledMilestone> parseMilestones () {
        Dictionary<int, CycledMilestone> result = new Dictionary<int, CycledMilestone> ();
        for (int c = 1; c <= Economies.SlotAmount; c++) {
			var initialMilestones = parseInitialMilestones("initial_milestones", c);
			// The cycle starts at the last initial level and advances by MilestoneCycleInterval.
			var cycledMilestone = parseCycledMilestone("milestonecycle", initialMilestones.Last().level, settings.MilestoneCycleInterval);
			cycledMilestone.initialMilestones = initialMilestones;
                result[c] = cycledMilestone;
            }
        return result;
    }

	private IEnumerable<MilestoneLevel> parseInitialMilestones(string res, int slot){
		var lines = TSVParser.parser.parseResource (res).Skip(1);
		// Column 0 holds the level and the column at the slot's index holds its booster. Select is
		// lazy, so rows are converted again on every enumeration, including the Last() call in
		// parseMilestones.
		var parsed = lines.Select(line => new MilestoneLevel {level= line.asLong(0, line.toError<long>()),
							                                      booster = line.asCustom<Booster>(slot, Booster.parseBooster, line.toError<Booster>())
		});
		return parsed;
	}

	private CycledMilestone parseCycledMilestone(string res, long initialLevel, long mileStoneInterval){
		var lines = TSVParser.parser.parseResource (res).Skip(1);
		var parsed = lines.Select(r => r.asCustom<Booster>(0, Booster.parseBooster, r.toError<Booster>())).ToArray();

		return new CycledMilestone{initialLevel = initialLevel,
			mileStoneInterval = mileStoneInterval,
			boosters = parsed
		};
	}
}

public class CycledMilestone {
	public long initialLevel;
	public long mileStoneInterval;
	public Booster[] boosters;
	public IEnumerable<MilestoneLevel> initialMilestones;

	/// <summary>
	/// Never ends, so callers must bound it, as owned and next do. With initial levels 10, 25 and
	/// 50, interval 25 and boosters [A, B], it yields 10, 25, 50, then A at 50, B at 75, A at 100,
	/// and so on.
	/// </summary>
	public IEnumerable<MilestoneLevel> milestoneLevels() {
		var initialMs = initialMilestones.GetEnumerator();
		while (initialMs.MoveNext()) {
			yield return initialMs.Current;
		}
		var bs = boosters.InfiniteCycle ().GetEnumerator ();
		// Moves to the first booster before the first cycled level is yielded.
		bs.MoveNext ();
		yield return new MilestoneLevel { booster = bs.Current, level = initialLevel };
		var currentlevel = initialLevel;
		while (true) {
			bs.MoveNext ();
			currentlevel += mileStoneInterval;
			yield return new MilestoneLevel { booster = bs.Current, level = currentlevel };
		}
	}
}

public static class MilestonesExt{
	public static IEnumerable<MilestoneLevel> ofType(this IEnumerable<MilestoneLevel> levels, BoosterType type){
		// Filtering alone keeps the sequence infinite, so bound it afterwards.
		return levels.Where(l => l.booster.Type == type);
	}

	public static IEnumerable<MilestoneLevel> owned(this IEnumerable<MilestoneLevel> levels, long currentLevel){
		// TakeWhile stops at the first level above currentLevel, which lets it finish on the
		// infinite sequence, but only because levels ascend.
		return levels.TakeWhile(l => l.level <= currentLevel);
	}

	public static MilestoneLevel next(this IEnumerable<MilestoneLevel> levels, long currentLevel){
		// Returns the first milestone above currentLevel. For example, at level 30 the owned
		// levels are 10 and 25, so skipping 2 yields 50.
		return levels.Skip(levels.owned(currentLevel).Count()).First();
	}

	public static MilestoneLevel previous(this IEnumerable<MilestoneLevel> levels, long currentLevel){
		// Returns the last owned milestone. If nothing is owned, Skip(-1) skips nothing and the
		// first milestone is returned.
		return levels.Skip(levels.owned(currentLevel).Count() - 1).First();
	}
}


public class MilestoneLevel {
	public Booster booster;
	public long level;

	public static readonly MilestoneLevel ZERO_LEVEL = new MilestoneLevel{level = 0};
}

public class Booster {
	public BoosterType Type;
	public float Multiplier;

	/// <summary>
	/// A neutral booster: type none with a multiplier of 1.
	/// </summary>
	public static Booster NOT_IMPLEMENTED = new Booster{Type = BoosterType.none, Multiplier = 1.0f};

	public static Booster parseBooster(string raw){
		// The text is split on 'X' into a type name and a multiplier, so "noneX1" gives type none
		// with multiplier 1.
		var split = raw.Split("X".ToCharArray ());
		var type = split.asCustom<BoosterType> (0, toBoosterType, split.toError<BoosterType> ());
		var multiplier = split.asFloat(1, split.toError<float>());

		return new Booster { Type = type, Multiplier = multiplier };
	}

	public static BoosterType toBoosterType(string raw){
		return (BoosterType)System.Enum.Parse (typeof(BoosterType), raw);
	}
}

using DorroRia.Common.Statistics;
using System;
using UnityEngine;

public class ExternalTimeService : TimeService {

    bool isValid = false;

    long externalTicksAtSync = 0;
    DateTime externalDateTimeAtSync = new DateTime();
    float unityTimeAtSync = 0;

    public DateTime NowUTC() {
        if (isValid) {
            // Elapsed unscaled time since the last sync is added to the cloud time, so pausing or
            // time scale does not skew it. Before any sync the device's clock is used.
            return externalDateTimeAtSync.AddSeconds(Time.unscaledTime - unityTimeAtSync);
        } else {
            return DateTime.UtcNow;
        }
    }
    public long NowTicks() {
        if (isValid) {
            // Same offset expressed in ticks, e.g. 2.5 seconds adds 25,000,000 ticks.
            return externalTicksAtSync + System.Convert.ToInt64((Time.unscaledTime - unityTimeAtSync) * TimeSpan.TicksPerSecond);
        } else {
            return DateTime.UtcNow.Ticks;
        }
    }

    public void ValidateWithCloudTime(long cloudTicks) {
        externalTicksAtSync = cloudTicks;
        externalDateTimeAtSync = new DateTime(cloudTicks);
        unityTimeAtSync = Time.unscaledTime;
        isValid = true;
    }
    public void Invalidate() {
        isValid = false;
    }
}

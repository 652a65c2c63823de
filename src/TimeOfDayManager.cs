/*
 * Maps the current local hour to a TimeOfDay period using four start hours, which default to 4,
 * 10, 16 and 20 and which Initialize may replace. A fixed yearly date window overrides the hour
 * and returns HALLOWEEN.
 */
using System;


public static class TimeOfDayManager
{
    public static int morningStart = 4;
    public static int dayStart = 10;
    public static int sunsetStart = 16;
    public static int nightStart = 20;


    /// <summary>
    /// The checks in Get assume the four hours are given in ascending order.
    /// </summary>
    public static void Initialize(
	   int p_morningStart, int p_dayStart, int p_sunsetStart, int p_nightStart
    )
    {
	   morningStart = p_morningStart;
	   dayStart = p_dayStart;
	   sunsetStart = p_sunsetStart;
	   nightStart = p_nightStart;
    }


    public static TimeOfDay Get()
    {
	   int thisHour = DateTime.Now.Hour;

        bool isHallowEen = false;
        // Both ends compare strictly against midnight of the given days, so those exact instants
        // fall outside the window.
        if (DateTime.Now > new DateTime(DateTime.Now.Year, 10, 1) && DateTime.Now < new DateTime(DateTime.Now.Year, 11, 8))
        {
            isHallowEen = true;
        }
	   // Each period begins at its start hour; hours before morningStart fall through to night.
	   TimeOfDay toReturn = TimeOfDay.NIGHT;
        if (isHallowEen)
        {
            toReturn = TimeOfDay.HALLOWEEN;
        }
	   else if (thisHour >= nightStart) { toReturn = TimeOfDay.NIGHT; }
	   else if (thisHour >= sunsetStart) { toReturn = TimeOfDay.SUNSET; }
	   else if (thisHour >= dayStart) { toReturn = TimeOfDay.DAY; }
	   else if (thisHour >= morningStart) { toReturn = TimeOfDay.MORNING; }

	   return toReturn;
    }
}

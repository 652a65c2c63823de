/*
 * Empty class with no members; it holds no data or behaviour.
 */
#region ScatterPoint Class
public class ScatterPoint
{
}
#endregion

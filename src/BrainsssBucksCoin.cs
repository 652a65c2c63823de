using UnityEngine;
using System.Collections;

/// <summary>
/// Each game object with this component on it will fly up and disappear once its delay has passed.
/// </summary>
public class BrainsssBucksCoin : MonoBehaviour
{
	/// <summary>
	/// The delay before the coin can be picked up by the user, allowing the coin to drop onto the scene, or whatever you want.
	/// </summary>
	public float m_delay;
	
	/// <summary>
	/// The time that this script will let the user pick the coin up.
	/// </summary>
	private float m_startTime;
	
	/// <summary>
	/// If this coin was picked up by the user and is in the middle of flying up or whatever.
	/// </summary>
	private bool m_collected = false;
	
	/// <summary>
	/// The anim component that handles the dropping coin.
	/// </summary>
	private CoinDropAnim m_anim;
	
	/// <summary>
	/// Awake gets called once per script and is normally used to initialize components.
	/// </summary>
	private void Awake()
	{
	}
	
	/// <summary>
	/// Gets the current game time.
	/// </summary>
	private float GetTime()
	{
		return Time.time;
	}
	
	/// <summary>
	/// Gets called by unity before Start, handles initialization of our variables.
	/// </summary>
	private void OnEnable()
	{
		// Collection becomes possible only m_delay seconds after each enable, so re-enabling
		// restarts the wait.
		m_startTime = GetTime()+m_delay;
		m_anim = GetComponent<CoinDropAnim>();
	}
	
	/// <summary>
	/// Gets called directly before the object is destroyed.
	/// </summary>
	private void OnDestroy()
	{
	}
	
	/// <summary>
	/// Collection coroutine, has the coin fly up and disappear in one step.
	/// </summary>
	private IEnumerator DoCollected()
	{
		m_collected = true;
		
		// The random pause of up to 0.3 s staggers coins collected on the same frame; the flight
		// is timed from its end.
		yield return new WaitForSeconds(Random.Range(0, 0.3f));
		
		float curTime = GetTime();
		float flyUpStartTime = curTime;
		
		Vector3 startPos = transform.localPosition;
		// Rises 80 units in local space over one second, for example reaching 40 units up at 0.5
		// s.
		Vector3 goalPos = startPos+Vector3.up*80;
		
		Quaternion startRot = transform.localRotation;
		Quaternion goalRot = Quaternion.Euler(0, 360, 0);
		
		float flyUpTime = 1.0f;
		
		BrainsssApplication.PlayAudioClipPickerDelay("Ding", 0f, 0.5f);
		
		float lastTime = curTime;
		// Spin is applied per step at 500 degrees per second of elapsed time; goalRot is never
		// used.
		while (curTime-flyUpStartTime<flyUpTime)
		{
			float factor = ((curTime-flyUpStartTime)/flyUpTime);
			
			transform.localPosition = Vector3.Lerp(startPos, goalPos, factor);
			transform.Rotate(0, 500*(curTime-lastTime), 0);
			
			lastTime = curTime;
			
			// Steps on the physics tick, so the number of steps per second follows the fixed
			// timestep rather than the frame rate.
			yield return new WaitForFixedUpdate();
			curTime = Time.time;
		}
		
		// The loop exits before the factor reaches 1, so the coin is removed just short of the
		// goal position.
		DestroyImmediate(gameObject);
	}
	
	/// <summary>
	/// Gets called once per frame; starts the collection once the delay has passed.
	/// </summary>
	private void Update()
	{
		// Start guards the coroutine; without m_collected it would be restarted every frame once
		// the delay passed.
		if (GetTime()<m_startTime) return;
		if (m_collected) return;
		
		// The drop animation is switched off so it stops moving the transform while the flight
		// lerps it.
		m_anim.enabled = false;
		StartCoroutine(DoCollected());
	}
	
	/// <summary>
	/// This drop all the coins, handles updating the total money count, barrowing the component on the coins, etc.
	/// </summary>
	/// <param name="p_count">Number of coins to drop.</param>
	/// <param name="p_pos">Position of the coins.</param>
	public static IEnumerator Emit(int p_count, Vector3 p_pos)
	{
		// The whole total is credited up front, before any coin appears, so the balance never
		// depends on coins finishing their flight.
		BrainsssUserStats.TotalBrainsssBucks += p_count;
		for (int i = 0; i < p_count; ++i)
		{
			GameObject coinObj = PrefabLoader.InstanceGameObject("Prefabs/Effects/coinAppear", p_pos);
			CoinDropAnim anim = coinObj.GetComponent<CoinDropAnim>();
			
			Vector2 ranOffset = Random.insideUnitCircle*BrainsssGlobals.DropRange;
			// Scatter is kept on the ground plane with y = 0, within a DropRange radius of the
			// drop point.
			Vector3 newTarget = new Vector3(p_pos.x+ranOffset.x, 0, p_pos.z+ranOffset.y);
			
			Vector3 gridTarget = NavManager.GridAlign(newTarget);
			// The offset inside a grid cell is kept so a coin moved to another node keeps the same
			// sub-cell placement.
			Vector3 gridDif = newTarget-gridTarget;
			NavNode navNode = NavManager.GetNodeAtPoint(gridTarget, true);
			if (navNode==null)
			{
				navNode = NavManager.ClosestNode(gridTarget, true);
				// Falls back to the nearest node when the aligned point has none, then reapplies
				// the sub-cell offset.
				newTarget = navNode.Position+gridDif;
			}
			
			anim.m_target = new Vector2(newTarget.x, newTarget.z);
			// Waits up to 0.05 s between spawns, so the emit is spread over several frames and
			// must run as a coroutine.
			yield return new WaitForSeconds(Random.Range(0, 0.05f));
		}
	}
}

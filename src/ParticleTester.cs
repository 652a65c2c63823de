/*
 * Simulates simple particles from copies of the first entry of gameObjects, also in edit mode when
 * runInEditor is set. Each particle holds one index across five parallel lists: object, spawn
 * time, velocity, scale rate and spin rate. Each Update runs CheckLifetime to deactivate expired
 * particles, then SpawnNew, which reuses inactive ones before making new ones, then the Do
 * methods, which advance transforms by deltaTime. Outside play mode the clock comes from the
 * system time rather than Time.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class ParticleTester : MonoBehaviour 
{
	public List<GameObject> gameObjects;

	public float lifeTime = 0.5f;
	public int maxParticles = 10;

	public float spawnDelayMin;
	public float spawnDelayMax;

	public bool runInEditor;

	public Vector3 speedMin = Vector3.zero;
	public Vector3 speedMax = Vector3.zero;
	
	public Vector3 scaleMin = Vector3.zero;
	public Vector3 scaleMax = Vector3.zero;

	public Vector3 rotationMin = Vector3.zero;
	public Vector3 rotationMax = Vector3.zero;

	float lastSpawn;
	float spawnDelay;
	int activeCount;

	float lastUpdate;
	float deltaTime;
	float curTime;
	
	List<float> spawnTimes;
	List<GameObject> particles;
	List<Vector3> translations;
	List<Vector3> scales;
	List<Vector3> rotations;
	
	public void CheckLifetime()
	{
		if (particles == null)
			return;
		int particCount = particles.Count;
		if (particCount == 0)
			return;
		
		// Recounted from scratch each frame: particles made inactive earlier still have old spawn
		// times, so they fail the lifetime test again and are subtracted once more, which keeps
		// the count exact.
		activeCount = particCount;
		
		// Walks backwards so RemoveAt does not shift indices still to be visited.
		for (int i = particCount - 1; i >= 0; --i)
		{
			if (particles[i] == null)
			{
				RemoveAt(i);
				--activeCount;
				continue;
			}
			if (curTime - spawnTimes[i] <= lifeTime)
				continue;
			
			particles[i].active = false;
			--activeCount;
		}
	}
	
	public void RemoveAt(int index)
	{
		particles.RemoveAt(index);
		translations.RemoveAt(index);
		rotations.RemoveAt(index);
		scales.RemoveAt(index);
		spawnTimes.RemoveAt(index);
	}
	
	public void DoScales()
	{
		if (particles == null)
			return;
		int particCount = particles.Count;
		if (particCount == 0)
			return;
		
		for (int i = particCount - 1; i >= 0; --i)
		{
			if (scales[i] == Vector3.zero)
				continue;

			Vector3 scale = particles[i].transform.localScale + (scales[i] * deltaTime);
			// Scale rates may be negative; the clamp holds a shrinking particle at zero instead of
			// letting it flip to a negative scale.
			scale.x = Mathf.Max(0, scale.x);
			scale.y = Mathf.Max(0, scale.y);
			scale.z = Mathf.Max(0, scale.z);

			particles[i].transform.localScale = scale;
		}
	}

	public void DoTranslations()
	{
		if (particles == null)
			return;
		int particCount = particles.Count;
		if (particCount == 0)
			return;

		for (int i = particCount - 1; i >= 0; --i)
		{
			if (translations[i] == Vector3.zero)
				continue;

			// Velocities are in units per second: (0, 2, 0) with deltaTime 0.5 moves a particle up
			// by 1.
			particles[i].transform.position += (translations[i] * deltaTime);
		}
	}
	
	public void DoRotations()
	{
		if (particles == null)
			return;
		int particCount = particles.Count;
		if (particCount == 0)
			return;
		
		for (int i = particCount - 1; i >= 0; --i)
		{
			if (rotations[i] == Vector3.zero)
				continue;
			
			particles[i].transform.Rotate(rotations[i] * deltaTime);
		}
	}
	
	public static Vector3 RandomVector3(Vector3 min, Vector3 max)
	{
		return new Vector3(Random.Range(min.x, max.x),
		                   Random.Range(min.y, max.y),
		                   Random.Range(min.z, max.z));
	}
	
	public void SpawnNew()
	{
		if (activeCount >= maxParticles)
			return;
		
		if (gameObjects.Count == 0)
			return;
		
		// spawnDelay starts at 0, so the first call spawns at once.
		if (curTime - lastSpawn < spawnDelay)
			return;
		
		lastSpawn = curTime;
		spawnDelay = Random.Range(spawnDelayMin, spawnDelayMax);
		
		
		// Inactive slots are recycled before any new object is made; destroyed entries met along
		// the way are dropped.
		for (int i = particles.Count - 1; i >= 0; --i)
		{
			if (particles[i] == null)
			{
				RemoveAt(i);
				continue;
			}
			
			if (particles[i].active)
				continue;
			
			particles[i].active = true;
			// Recycled particles restart at a random point within one unit of the world origin,
			// not of this object, with unit scale.
			particles[i].transform.position = Random.insideUnitSphere;
			particles[i].transform.rotation = Random.rotation;
			particles[i].transform.localScale = Vector3.one;
			spawnTimes[i] = curTime;
			translations[i] = RandomVector3(speedMin, speedMax);
			scales[i] = RandomVector3(scaleMin, scaleMax);
			rotations[i] = RandomVector3(rotationMin, rotationMax);

			++activeCount;
			
			// This call returns at once unless the new delay is zero or less, as with the default
			// min and max of 0; then spawning repeats until maxParticles is reached in the same
			// frame.
			SpawnNew();
			return;
		}
		
		// Only gameObjects[0] is ever copied.
		GameObject sphere = (GameObject)Instantiate(gameObjects[0], Random.insideUnitSphere, Random.rotation);
		sphere.active = true;
		particles.Add(sphere);
		spawnTimes.Add(curTime);
		translations.Add(RandomVector3(speedMin, speedMax));
		scales.Add(RandomVector3(scaleMin, scaleMax));
		rotations.Add(RandomVector3(rotationMin, rotationMax));

		++activeCount;
		
		SpawnNew();
	}
	
	public void Validate()
	{
		if (particles == null)
			particles = new List<GameObject>();
		if (spawnTimes == null)
			spawnTimes = new List<float>();
		if (translations == null)
			translations = new List<Vector3>();
		if (scales == null)
			scales = new List<Vector3>();
		if (rotations == null)
			rotations = new List<Vector3>();
		
		// If the lengths disagree, all entries are dropped and activeCount restarts at zero; the
		// objects themselves are not destroyed here.
		if (particles.Count != spawnTimes.Count ||
		    particles.Count != translations.Count ||
		    particles.Count != scales.Count ||
		    particles.Count != rotations.Count)
		{
			particles.Clear();
			spawnTimes.Clear();
			particles.Clear();
			translations.Clear();
			scales.Clear();
			rotations.Clear();
			activeCount = 0;
		}
	}
	
	public void Update() 
	{
		// Outside play mode with runInEditor off, the timers reset and every tracked object is
		// destroyed at once.
		if (!Application.isPlaying && !runInEditor)
		{
			deltaTime = 0.0f;
			lastUpdate = 0.0f;
			curTime = 0.0f;
			lastSpawn = 0.0f;
			if (particles == null)
				particles = new List<GameObject>();
			for (int i = 0; i < particles.Count; ++i)
			{
				DestroyImmediate(particles[i]);
			}
			return;
		}
		
		deltaTime = 0.0f;
		deltaTime = Time.smoothDeltaTime;
		curTime = Time.time;
		
		if (!Application.isPlaying)
		{
			// Seconds since local midnight: 01:00:30 gives 3630.
			curTime = (System.DateTime.Now.Ticks - System.DateTime.Today.Ticks) / (float)System.TimeSpan.TicksPerSecond;
			
			// lastUpdate is zero after a reset, so the first frame gets deltaTime 0 instead of the
			// whole time since midnight.
			if (lastUpdate < float.Epsilon)
				lastUpdate = curTime;

			deltaTime = curTime - lastUpdate;
		}
		
		Validate();
		
		CheckLifetime();
		
		SpawnNew();
		
		DoScales();
		
		DoTranslations();
		
		DoRotations();
		
		lastUpdate = curTime;
	}
}

/// <summary>
/// Keeps the program's entities in one list, gives each a small integer handle, and answers type
/// and distance queries over them. Add and Remove keep the entity list and two handle pools in
/// step: a handle is taken from the free pool on add and returned to it on remove. GetEntitySet
/// builds a per-type list from the current entities and caches it. After that, Add and Remove
/// update only the caches that already exist, walking each entity's class chain. The
/// GetEntitiesWithin overloads gather candidates from those cached sets and return them sorted
/// nearest first.
/// </summary>
public class BrainsssEntityManager : IEntityManager
{
	private bool initialized;
	private System.Collections.Generic.List<Entity> entities;
	/// <summary>
	/// Handles currently held by entities in the list.
	/// </summary>
	private System.Collections.Generic.List<int> usedHandles;
	/// <summary>
	/// Free handles, taken from the front and returned to the back, so released handles are reused
	/// oldest first.
	/// </summary>
	private System.Collections.Generic.List<int> unusedHandles;
	/// <summary>
	/// Maps a System.Type to a List&lt;Entity&gt; of matching entities. It stays null until
	/// GetEntitySet first creates it.
	/// </summary>
	private System.Collections.Hashtable entitySets;
	public int m_escapedZombiesCount;
	public int m_escapedHumansCount;
	public static Zombie m_hero;
	
	public BrainsssEntityManager() {
		Initialize();
	}
	
	/// <summary>
	/// The entities.
	/// </summary>
	public System.Collections.Generic.List<Entity> Entities {
		get {
			return entities;
		}
	}
	
	//Initializes the EntityManager
	private void Initialize() {
		if(initialized)
			return;
		
		entities = new System.Collections.Generic.List<Entity>();
		usedHandles = new System.Collections.Generic.List<int>();
		unusedHandles = new System.Collections.Generic.List<int>();
		// Seeding the free pool with 0 makes the first entity's handle 0.
		unusedHandles.Add(0);
		initialized = true;
	}
	
	/// <summary>
	/// Initializes the entities.
	/// </summary>
	public void InitializeEntities(){
		for(int i = 0; i < entities.Count; i++){
			entities[i].Initialize();
		}
	}
	
	/// <summary>
	/// Only updates a set that GetEntitySet has already built, and skips an entity that is already
	/// in it. Types with no set are left to be built fresh later.
	/// </summary>
	private void AddToExistingSet(Entity p_ent, System.Type p_key)
	{
		if (!entitySets.ContainsKey(p_key))
		{
			return;
		}
		System.Collections.IList set = (System.Collections.IList)entitySets[p_key];
		if (set.Contains(p_ent))
		{
			return;
		}
		set.Add(p_ent);
	}
	
	private void RemoveFromExistingSet(Entity p_ent, System.Type p_key)
	{
		if (!entitySets.ContainsKey(p_key))
		{
			return;
		}
		System.Collections.IList set = (System.Collections.IList)entitySets[p_key];
		if (set == null || set.Count == 0)
		{
			return;
		}
		set.Remove(p_ent);
	}
	
	public void AddToExistingSets(Entity in_ent)
	{
		if (entitySets == null)
		{
			return;
		}
		// Walks from the entity's own class up through its base classes, stopping before
		// MonoBehaviour. Each class in that chain that has a cached set gets the entity.
		for (System.Type type = in_ent.GetType(); type != typeof(UnityEngine.MonoBehaviour) && type != null; type = type.BaseType)
		{
			AddToExistingSet(in_ent, type);
		}
	}
	
	public void RemoveFromSets(Entity in_ent)
	{
		if (entitySets == null || entitySets.Count == 0)
		{
			return;
		}
		for (System.Type type = in_ent.GetType(); type != typeof(UnityEngine.MonoBehaviour) && type != null; type = type.BaseType)
		{
			RemoveFromExistingSet(in_ent, type);
		}
	}
	
	public void Add(Entity in_ent, bool initialize)
	{
		// Initialize runs before the duplicate check, so an entity that is already held is
		// initialized again but gets no new handle.
		if (initialize)
		{
			in_ent.Initialize();
		}
		if (Has(in_ent))
		{
			return;
		}
		AddToExistingSets(in_ent);
		entities.Add(in_ent);
		
		int newHandle = 0;
		// When no freed handle is waiting, this mints one past the highest in use. With handles 0
		// and 1 in use, the new entity gets 2.
		if (unusedHandles.Count == 0)
		{
			unusedHandles.Add(System.Linq.Enumerable.Max(usedHandles) + 1);
		}
		
        newHandle = unusedHandles[0];
	    unusedHandles.RemoveAt(0);

        usedHandles.Add(newHandle);
		
		in_ent.SetHandle(newHandle);
	}
	
	/// <summary>
	/// Add the specified Entity.
	/// </summary>
	/// <param name="inEnt">
	/// A <see cref="Entity"/>
	/// </param>
	public void Add(Entity inEnt) {
		Add(inEnt, false);
	}
	
	/// <summary>
	/// Add the specified array of Entities.
	/// </summary>
	/// <param name="inEnts">
	/// A <see cref="Entity"/>
	/// </param>
	public void Add(Entity[] inEnts, bool initialize) {
		for(int i = 0; i < inEnts.Length; i++) {
			Add(inEnts[i], initialize);
		}
	}
	
	/// <summary>
	/// Add the specified List of Entities, with optional initialization.
	/// </summary>
	/// <param name="inEnts">
	/// A <see cref="System.Collections.Generic.List{Entity}"/>
	/// </param>
	/// <param name="initialize">
	/// A <see cref="System.Boolean"/>
	/// </param>
	public void Add(System.Collections.Generic.List<Entity> inEnts, bool initialize) {
		for(int i = 0; i < inEnts.Count; i++) {
			Add(inEnts[i], initialize);
		}
	}
	
	/// <summary>
	/// Add the specified array of Entities.
	/// </summary>
	/// <param name="inEnts">
	/// A <see cref="Entity"/>
	/// </param>
	public void Add(Entity[] inEnts) {
		Add(inEnts, false);
	}

	/// <summary>
	/// Add the specified list of Entities.
	/// </summary>
	/// <param name="in_ents">
	/// A <see cref="System.Collections.Generic.List{Entity}"/>
	/// </param>
	public void Add(System.Collections.Generic.List<Entity> in_ents) {
		Add(in_ents, false);
	}
	
	//Checks if the inEnt is in the EntityManager
	public bool Has(Entity inEnt) {
		for(int i = 0; i < entities.Count; i++){
			if(entities[i] == inEnt) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// This function will remove the Entity in_ent from the manager
	/// </summary>
	/// <param name="in_ent">
	/// A <see cref="Entity"/>
	/// </param>
	public void Remove(Entity in_ent) {
		if (!Has(in_ent)) {
			return;
		}
	
		entities.Remove(in_ent);
		
		// The handle is read before SetHandle(-1), so the value that goes back to the free pool is
		// the real one. The -1 marks the entity as no longer managed.
		int handle = in_ent.Handle;
		usedHandles.Remove(handle);
        unusedHandles.Add(handle);
        
		in_ent.SetHandle(-1);
		RemoveFromSets(in_ent);
	}
	
    public void RegisterEscape(Entity p_ent){

        System.Type type = p_ent.GetType();
        // Compares exact runtime types, so a subclass of Human or Zombie is counted under neither.
        if(type == typeof(Human)){
            m_escapedHumansCount++;
        } else if(type == typeof(Zombie)){
            m_escapedZombiesCount++;
        }
    }
    
	/// <summary>
	/// Finds the first position whose value is at least inValue, which keeps the list sorted
	/// ascending. For [1, 4, 9] and 4 it returns 1, so the new value goes before the existing equal
	/// one. For 10 it returns 3, and for a null or empty list it returns 0.
	/// </summary>
	public int GetOrderIndex(System.Collections.Generic.List<float> inArray, float inValue)
	{
		if (inArray == null || inArray.Count == 0)
		{
			return 0;
		}
		for (int i = 0; i < inArray.Count; i++)
		{
			if (inArray[i] >= inValue)
			{
				return i;
			}
		}
		return inArray.Count;
	}
	
	/// <summary>
	/// Returns the cached list for p_type, building it on first request from every held entity that
	/// is an instance of p_type, including subclasses. Callers get the live cached list, which
	/// later Add and Remove calls keep changing.
	/// </summary>
	public System.Collections.Generic.List<Entity> GetEntitySet(System.Type p_type)
	{
		if (p_type == null)
		{
			return null;
		}
		if (entitySets == null)
		{
			entitySets = new System.Collections.Hashtable();
		}
		if (!entitySets.ContainsKey(p_type))
        {
			System.Collections.Generic.List<Entity> set = new System.Collections.Generic.List<Entity>();
            for (int i = 0; i < entities.Count; i++)
            {
				if (!p_type.IsInstanceOfType(entities[i]))
				{
					continue;
				}
				set.Add(entities[i]);
            }
            entitySets.Add(p_type, set);
        }
        return (System.Collections.Generic.List<Entity>)entitySets[p_type];
	}
	
	/// <summary>
	/// Collects entities of the filter types near p_pos, skipping null and killed ones. The results
	/// are ordered nearest first by squared distance.
	/// </summary>
	public void GetEntitiesWithin(float radius, UnityEngine.Vector3 p_pos, System.Collections.Generic.List<System.Type> p_filter, out System.Collections.Generic.List<Entity> resultList, int p_max)
	{
        resultList = new System.Collections.Generic.List<Entity>();
        if (p_filter == null || p_filter.Count == 0)
        {
            return;
        }
        System.Collections.Generic.List<Entity> objects = new System.Collections.Generic.List<Entity>();
        for (int i = 0; i < p_filter.Count; i++)
        {
            objects.AddRange(GetEntitySet(p_filter[i]));
        }
        if (objects == null || objects.Count == 0)
        {
            return;
        }
        float sqrRadius = radius * radius;
        int count = 0;
        System.Collections.Generic.List<float> sqrDistances = new System.Collections.Generic.List<float>();
        for (int j = 0; j < objects.Count; j++)
        {
            Entity entity = objects[j];
            if (entity == null || entity.Killed)
            {
                continue;
            }
            int index = -1;
            float sqrMagnitude = (entity.Position - p_pos).sqrMagnitude;
            // A radius of zero or less turns the distance limit off, so every candidate passes
            // this test.
            if (sqrRadius > 0f && sqrMagnitude > sqrRadius)
            {
                continue;
            }
            // The same index is used for the distance list and the result list, so the two stay
            // parallel and resultList remains sorted.
            index = GetOrderIndex(sqrDistances, sqrMagnitude);
            sqrDistances.Insert(index, sqrMagnitude);
            if (index < 0)
            {
                resultList.Add(entity);
            }
            else
            {
                resultList.Insert(index, entity);
            }
            count++;
            // Stops after p_max entities are accepted in set order. These are sorted among
            // themselves but are not necessarily the nearest p_max overall. Because count is
            // checked after an entity is added, a p_max of zero or less still returns one entity.
            if (count >= p_max)
            {
                return;
            }
        }
	}
	
	/// <summary>
	/// Like the first overload, but distances are measured from fromEntity, which is itself
	/// skipped. A view-arc test is applied on top of the radius test.
	/// </summary>
	public void GetEntitiesWithin(float radius, float p_arc, float p_ignoreArcRad, System.Collections.Generic.List<Entity> p_ignoreArcEnts, Entity fromEntity, System.Collections.Generic.List<System.Type> p_filter, bool useFilter, out System.Collections.Generic.List<Entity> resultList, int p_max)
	{
        resultList = new System.Collections.Generic.List<Entity>();
        if (p_filter == null || p_filter.Count == 0)
        {
            return;
        }
        System.Collections.Generic.List<Entity> objects = new System.Collections.Generic.List<Entity>();
        for (int i = 0; i < p_filter.Count; i++)
        {
            objects.AddRange(GetEntitySet(p_filter[i]));
        }
        if (objects == null || objects.Count == 0)
        {
            return;
        }
        float sqrRadius = radius * radius;
        float sqrIgnoreArcRadius = p_ignoreArcRad * p_ignoreArcRad;
        int count = 0;
        System.Collections.Generic.List<float> sqrDistances = new System.Collections.Generic.List<float>();
        // The arc is split into two halves around the forward direction. An arc of 90 gives 45, so
        // a target 60 degrees off Forward is outside.
        float halfArc = p_arc / 2f;
        for (int j = 0; j < objects.Count; j++)
        {
            Entity entity = objects[j];
            if (entity == null || entity.Killed || entity == fromEntity)
            {
                continue;
            }
            int index = -1;
            float sqrMagnitude = (entity.Position - fromEntity.Position).sqrMagnitude;
            if (sqrRadius > 0f && sqrMagnitude > sqrRadius)
            {
                continue;
            }
            // The arc test applies only when all of these hold: the entity is not in
            // p_ignoreArcEnts, it lies beyond the ignore-arc radius, and the arc is strictly
            // between 0 and 360. Otherwise, an entity within radius is kept whatever its
            // direction.
            if (!p_ignoreArcEnts.Contains(entity) && sqrMagnitude > sqrIgnoreArcRadius && p_arc > 0f && p_arc < 360f && UnityEngine.Vector3.Angle(fromEntity.Forward, entity.Position - fromEntity.Position) > halfArc)
            {
                continue;
            }
            index = GetOrderIndex(sqrDistances, sqrMagnitude);
            sqrDistances.Insert(index, sqrMagnitude);
            if (index < 0)
            {
                resultList.Add(entity);
            }
            else
            {
                resultList.Insert(index, entity);
            }
            count++;
            if (count >= p_max)
            {
                return;
            }
        }
	}
}

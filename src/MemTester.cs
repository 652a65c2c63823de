/*
 * A memory probe that also runs in the editor. For each ticked flag that Update checks, it adds
 * one million items of one type to a list and measures managed heap growth. It then clears the
 * list, measures again, logs both results and unticks the flag. Start and End bracket each
 * measurement through the shared fields.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode()]
public class MemTester : MonoBehaviour {
	
	public bool testVector3;
	public bool testListVec3;
	public bool testListInt;
	public bool testArrayInt;
	public bool testInt;
	public bool testFloat;
	public bool testClass;
	public bool testStruct;
	public bool testMono;
	
	/// <summary>
	/// Shared by Start and End, and each End overwrites totalMem.
	/// </summary>
	private long memStart;
	private long memEnd;
	private long totalMem;
	
	public MemTester()
	{
	}
	
	/// <summary>
	/// Besides being Unity's start message, this runs manually to begin each measurement.
	/// GetTotalMemory(true) collects before reading.
	/// </summary>
	void Start () {
		System.GC.Collect();
		memStart = System.GC.GetTotalMemory(true);
	}
	
	void End()
	{
		System.GC.Collect();
		memEnd = System.GC.GetTotalMemory(true);
		// The result is negative when memory was freed, and the "Recovered" lines then report a
		// negative amount.
		totalMem = memEnd - memStart;
	}
	
	public void Update () {
		var size = 1000000;
		
		if( testFloat == true )
		{
			var allFloats = new List<float>();
			Start ();
			for( int i=0;i<size;++i )
			{
				allFloats.Add( Random.value );
			}
			
			End();
			
			// Example: totalMem 8,388,608 gives 8192kb and about 8.39 bytes per float, because
			// list capacity grows beyond the item count.
			var output = totalMem/1024.0f + "kb total @ "+((float)totalMem / size)+"b per float\n";
			
			Start();
			allFloats[size-1] = 0.01f;
			// List.Clear keeps the list's capacity, so value-type lists may show little recovered.
			allFloats.Clear();
			End();

			output += "Recovered " + totalMem/1024.0f + "kb total @ "+((float)totalMem / size)+"b per float\n";
	
			GlobalDebug.Log( output);
			
			testFloat = false;
		}
		
		if( testInt == true )
		{
			var allInts = new List<int>();
			Start ();
			for( int i=0;i<size;++i )
			{
				allInts.Add( Random.Range( 0, 10000 ) );
			}
			
			End();
			
			var output = totalMem/1024.0f + "kb total @ "+((float)totalMem / size)+"b per int\n";
			
			Start();
			allInts[size-1] = 1;
			allInts.Clear();
			End();

			output += "Recovered " + totalMem/1024.0f + "kb total @ "+((float)totalMem / size)+"b per int\n";
	
			GlobalDebug.Log( output);
			
			testInt = false;
		}
		
		if( testVector3 == true )
		{
			var allVecs = new List<Vector3>();
			Start ();
			for( int i=0;i<size;++i )
			{
				allVecs.Add( new Vector3( Random.value, Random.value, Random.value ) );
			}
			
			End();
			
			var output = totalMem/1024.0f + "kb total @ "+((float)totalMem / size)+"b per vector3\n";
			
			Start();
			allVecs[size-1] = Vector3.one;
			allVecs.Clear();
			End();

			output += "Recovered " + totalMem/1024.0f + "kb total @ "+((float)totalMem / size)+"b per vector3\n";
	
			GlobalDebug.Log( output);
			
			testVector3 = false;
		}

		if( testListVec3 == true )
		{
			var allVecs = new List<List<Vector3>>();
			Start ();
			for( int i=0;i<size;++i )
			{
				// Each item is a separate empty list object, so clearing the outer list lets them
				// all be collected.
				allVecs.Add( new List<Vector3>() );
			}
			
			End();
			
			var output = totalMem/1024.0f + "kb total @ "+((float)totalMem / size)+"b per List<Vector3>\n";
			
			Start();
			allVecs[size-1] = new List<Vector3>();
			allVecs.Clear();
			End();

			output += "Recovered " + totalMem/1024.0f + "kb total @ "+((float)totalMem / size)+"b per List<Vector3>\n";
	
			GlobalDebug.Log( output);
			
			testListVec3 = false;
		}
		
		if( testListInt == true )
		{
			var allLists = new List<List<int>>();
			Start ();
			for( int i=0;i<size;++i )
			{
				allLists.Add( new List<int>() );
			}
			
			End();
			
			var output = totalMem/1024.0f + "kb total @ "+((float)totalMem / size)+"b per List<int>\n";
			
			Start();
			allLists[size-1] = new List<int>();
			allLists.Clear();
			End();

			output += "Recovered " + totalMem/1024.0f + "kb total @ "+((float)totalMem / size)+"b per List<int>\n";
	
			GlobalDebug.Log( output);
			
			testListInt = false;
		}
		
		if( testArrayInt == true )
		{
			var allArrays = new List<int[]>();
			Start ();
			for( int i=0;i<size;++i )
			{
				allArrays.Add( new int[0] );
			}
			
			End();
			
			var output = totalMem/1024.0f + "kb total @ "+((float)totalMem / size)+"b per List<int>\n";
			
			Start();
			allArrays[size-1] = new int[0];
			allArrays.Clear();
			End();

			output += "Recovered " + totalMem/1024.0f + "kb total @ "+((float)totalMem / size)+"b per List<int>\n";
	
			GlobalDebug.Log( output);
			
			testArrayInt = false;
		}
	}
}

/*
 * Tests FastSpawn's pooling against the UnityEngine types, each test building its own FastSpawn
 * and prefabs so no pool state carries between tests. The helpers cut the usual setup: NewPrefab
 * makes a bare prefab, NewPool makes an initialized FastSpawn holding one pool, Spawn spawns at
 * the origin, and Capture collects the notices that Debug.Log writes to Console. Console.Out is
 * the one thing tests share, which is why they all sit in this single class.
 */
namespace renrilix.FastSpawn.Tests {
	using System;
	using System.Collections.Generic;
	using System.IO;
	
	using UnityEngine;
	using Xunit;
	
	//
	// Class : FastSpawnTests
	//
	// One class, so that the tests that redirect Console's output for Debug.Log never run in
	// parallel with each other.
	//
	public class FastSpawnTests {
		// Makes a prefab, as a game script would have in its scene
		private static Transform NewPrefab( string name ) {
			return new GameObject( name ).transform;
		}
		
		// Makes an initialized FastSpawn with one pool of the prefab
		private static FastSpawn NewPool( Transform prefab, FastSpawn.SpawnType spawnType, int count ) {
			FastSpawn fastSpawn = new FastSpawn();
			// Passing false leaves debug messages on, so the notice tests can capture them; the
			// quiet case passes true and expects no output.
			fastSpawn.Initialize( false );
			fastSpawn.CreateInstancePool( prefab, spawnType, count, null );
			
			return fastSpawn;
		}
		
		// Spawns at the origin
		private static Transform Spawn( FastSpawn fastSpawn, Transform prefab ) {
			return fastSpawn.SpawnObject( prefab, Vector3.zero, Quaternion.identity );
		}
		
		// Returns what the action writes to Console's output
		private static string Capture( Action action ) {
			// The original writer is restored in finally, so even if the action throws, later
			// output does not keep going into this StringWriter.
			TextWriter original = Console.Out;
			StringWriter output = new StringWriter();
			Console.SetOut( output );
			
			try {
				action();
			}
			finally {
				Console.SetOut( original );
			}
			
			return output.ToString();
		}
		
		
		[Fact]
		public void InitializeReportsFalseOnSecondCallAndKeepsPools() {
			Transform bullet = NewPrefab( "Bullet" );
			FastSpawn fastSpawn = new FastSpawn();
			
			Assert.True( fastSpawn.Initialize( false ) );
			fastSpawn.CreateInstancePool( bullet, FastSpawn.SpawnType.Always, 1, null );
			// A second Initialize is expected to report false yet leave the existing pool intact,
			// so the spawn below still finds Bullet_0.
			Assert.False( fastSpawn.Initialize( false ) );
			Assert.Equal( "Bullet_0", Spawn( fastSpawn, bullet ).name );
		}
		
		
		[Fact]
		public void CreateInstancePoolCallsBackForEachNamedInstance() {
			Transform bullet = NewPrefab( "Bullet" );
			List<string> names = new List<string>();
			FastSpawn fastSpawn = new FastSpawn();
			fastSpawn.Initialize( false );
			
			fastSpawn.CreateInstancePool( bullet, FastSpawn.SpawnType.Always, 3,
				( transform, originalPrefab ) => {
					Assert.Same( bullet, originalPrefab );
					Assert.NotSame( bullet, transform );
					names.Add( transform.name );
				} );
			
			// Instances are expected to be named as the prefab plus an underscore and a zero-based
			// index, reported in creation order.
			Assert.Equal( new[] { "Bullet_0", "Bullet_1", "Bullet_2" }, names );
		}
		
		
		[Fact]
		public void CreateInstancePoolOfPooledPrefabChangesNothingAndNotices() {
			Transform bullet = NewPrefab( "Bullet" );
			FastSpawn fastSpawn = NewPool( bullet, FastSpawn.SpawnType.Always, 1 );
			
			string output = Capture( () => fastSpawn.CreateInstancePool( bullet,
				FastSpawn.SpawnType.IfAvailable, 2, null ) );
			
			Assert.Contains( "FastSpawn notice: trying to instantiate already instantiated prefab", output );
			// The repeat call must not turn the pool into an IfAvailable pool of 2: the count
			// stays 0 as for an Always pool, and both spawns give Bullet_0 because the one
			// instance keeps cycling.
			Assert.Equal( 0, fastSpawn.GetAvailableCount( bullet ) );
			Assert.Equal( "Bullet_0", Spawn( fastSpawn, bullet ).name );
			Assert.Equal( "Bullet_0", Spawn( fastSpawn, bullet ).name );
			
			// Suppressed debug messages write nothing
			FastSpawn quiet = new FastSpawn();
			quiet.Initialize( true );
			quiet.CreateInstancePool( bullet, FastSpawn.SpawnType.Always, 1, null );
			Assert.Equal( "", Capture( () => quiet.CreateInstancePool( bullet,
				FastSpawn.SpawnType.Always, 1, null ) ) );
		}
		
		
		[Fact]
		public void SpawnObjectOnAlwaysPoolCyclesAndMovesInstances() {
			Transform bullet = NewPrefab( "Bullet" );
			FastSpawn fastSpawn = NewPool( bullet, FastSpawn.SpawnType.Always, 3 );
			// With three instances the fourth spawn wraps back to the first.
			string[] expected = { "Bullet_0", "Bullet_1", "Bullet_2", "Bullet_0" };
			
			for( int i = 0; i < expected.Length; ++i ) {
				Vector3 position = new Vector3( i, 2f * i, 1f );
				Quaternion rotation = new Quaternion { y = 1f, w = i };
				Transform t = fastSpawn.SpawnObject( bullet, position, rotation );
				
				Assert.Equal( expected[ i ], t.name );
				Assert.Equal( position, t.position );
				Assert.Equal( rotation, t.rotation );
			}
			
			// A destroyed instance gives null once, and later spawns move past its slot
			UnityEngine.Object.Destroy( Spawn( fastSpawn, bullet ).gameObject );
			Spawn( fastSpawn, bullet );
			Spawn( fastSpawn, bullet );
			// Trace: the loop leaves the cursor at index 1, so the destroyed spawn is Bullet_1;
			// then come Bullet_2 and Bullet_0, and Bullet_1's slot now gives null, after which the
			// cursor still moves on to Bullet_2.
			Assert.Null( Spawn( fastSpawn, bullet ) );
			Assert.Equal( "Bullet_2", Spawn( fastSpawn, bullet ).name );
		}
		
		
		[Fact]
		public void SpawnObjectGivesNullWithoutPool() {
			Transform bullet = NewPrefab( "Bullet" );
			FastSpawn fastSpawn = NewPool( bullet, FastSpawn.SpawnType.Always, 1 );
			
			// A null prefab, a prefab never pooled and a FastSpawn never initialized are each
			// expected to give null rather than throw.
			Assert.Null( Spawn( fastSpawn, null ) );
			Assert.Null( Spawn( fastSpawn, NewPrefab( "Spark" ) ) );
			Assert.Null( Spawn( new FastSpawn(), bullet ) );
		}
		
		
		[Fact]
		public void SpawnObjectOnIfAvailablePoolHandsOutFreeInstancesThenNull() {
			Transform spark = NewPrefab( "Spark" );
			FastSpawn fastSpawn = NewPool( spark, FastSpawn.SpawnType.IfAvailable, 2 );
			
			// The free count drops 2, 1, 0 as instances are handed out, and the third spawn gets
			// null.
			Assert.Equal( 2, fastSpawn.GetAvailableCount( spark ) );
			Assert.Equal( "Spark_0", Spawn( fastSpawn, spark ).name );
			Assert.Equal( 1, fastSpawn.GetAvailableCount( spark ) );
			Assert.Equal( "Spark_1", Spawn( fastSpawn, spark ).name );
			Assert.Equal( 0, fastSpawn.GetAvailableCount( spark ) );
			Assert.Null( Spawn( fastSpawn, spark ) );
		}
		
		
		[Fact]
		public void UnspawnObjectFreesHandedOutInstancesFirstReturnedFirstOut() {
			Transform spark = NewPrefab( "Spark" );
			FastSpawn fastSpawn = NewPool( spark, FastSpawn.SpawnType.IfAvailable, 2 );
			Transform first = Spawn( fastSpawn, spark );
			Transform second = Spawn( fastSpawn, spark );
			
			fastSpawn.UnspawnObject( second, spark );
			fastSpawn.UnspawnObject( second, spark );
			fastSpawn.UnspawnObject( NewPrefab( "Stray" ), spark );
			// Returning the same instance twice, or one the pool never made, must not raise the
			// count past the single real return.
			Assert.Equal( 1, fastSpawn.GetAvailableCount( spark ) );
			
			fastSpawn.UnspawnObject( first, spark );
			Assert.Equal( 2, fastSpawn.GetAvailableCount( spark ) );
			// Second went back before first, so it comes out first: returned instances are
			// expected to be handed out in the order they came back.
			Assert.Same( second, Spawn( fastSpawn, spark ) );
			Assert.Same( first, Spawn( fastSpawn, spark ) );
			
			// An Always pool keeps cycling
			Transform bullet = NewPrefab( "Bullet" );
			fastSpawn.CreateInstancePool( bullet, FastSpawn.SpawnType.Always, 2, null );
			fastSpawn.UnspawnObject( Spawn( fastSpawn, bullet ), bullet );
			// Unspawning from an Always pool changes nothing: its count stays 0 and cycling goes
			// on to Bullet_1.
			Assert.Equal( 0, fastSpawn.GetAvailableCount( bullet ) );
			Assert.Equal( "Bullet_1", Spawn( fastSpawn, bullet ).name );
		}
		
		
		[Fact]
		public void IterateSpawnedTransformsVisitsSpawnedAndAlwaysInstances() {
			Transform bullet = NewPrefab( "Bullet" );
			Transform spark = NewPrefab( "Spark" );
			FastSpawn fastSpawn = NewPool( bullet, FastSpawn.SpawnType.Always, 2 );
			fastSpawn.CreateInstancePool( spark, FastSpawn.SpawnType.IfAvailable, 3, null );
			Spawn( fastSpawn, spark );
			Spawn( fastSpawn, spark );
			List<string> names = new List<string>();
			
			fastSpawn.IterateSpawnedTransforms( transform => names.Add( transform.name ) );
			// Sorting leaves the visit order unasserted; only the set of visited instances is
			// checked, which holds both Always instances though neither was spawned, and only the
			// two spawned sparks.
			names.Sort();
			Assert.Equal( new[] { "Bullet_0", "Bullet_1", "Spark_0", "Spark_1" }, names );
			
			// A callback may return each instance it is given
			fastSpawn.IterateSpawnedTransforms( transform => fastSpawn.UnspawnObject( transform, spark ) );
			// Each spark visited is returned from inside the callback, bringing the count back to
			// all 3.
			Assert.Equal( 3, fastSpawn.GetAvailableCount( spark ) );
		}
		
		
		[Fact]
		public void DeleteInstancePoolDestroysItsInstances() {
			Transform bullet = NewPrefab( "Bullet" );
			Transform spark = NewPrefab( "Spark" );
			List<Transform> instances = new List<Transform>();
			FastSpawn fastSpawn = new FastSpawn();
			fastSpawn.Initialize( false );
			fastSpawn.CreateInstancePool( bullet, FastSpawn.SpawnType.Always, 2,
				( transform, originalPrefab ) => instances.Add( transform ) );
			
			fastSpawn.DeleteInstancePool( bullet );
			// Comparing with == calls the overloaded operator, under which a destroyed object
			// equals null; Assert.Null takes an object and would see a live reference.
			Assert.All( instances, transform => Assert.True( transform == null ) );
			Assert.Null( Spawn( fastSpawn, bullet ) );
			// A second delete of the same prefab is expected to find no pool and only write a
			// notice.
			Assert.Contains( "FastSpawn notice: unable to unload prefab instances, not found",
				Capture( () => fastSpawn.DeleteInstancePool( bullet ) ) );
			
			// DeleteInstancePools empties every pool
			instances.Clear();
			fastSpawn.CreateInstancePool( bullet, FastSpawn.SpawnType.Always, 1,
				( transform, originalPrefab ) => instances.Add( transform ) );
			fastSpawn.CreateInstancePool( spark, FastSpawn.SpawnType.IfAvailable, 2,
				( transform, originalPrefab ) => instances.Add( transform ) );
			Spawn( fastSpawn, spark );
			
			fastSpawn.DeleteInstancePools();
			Assert.All( instances, transform => Assert.True( transform == null ) );
			Assert.Null( Spawn( fastSpawn, bullet ) );
			// Even the spark that was spawned is gone, so the count is 0 rather than 1.
			Assert.Equal( 0, fastSpawn.GetAvailableCount( spark ) );
			
			// A torn down prefab can be pooled anew
			fastSpawn.CreateInstancePool( spark, FastSpawn.SpawnType.IfAvailable, 1, null );
			Assert.Equal( 1, fastSpawn.GetAvailableCount( spark ) );
		}
		
		
		[Fact]
		public void GetVersionReadsAssemblyInfo() {
			// The expected version is the one set by the assembly's AssemblyVersion attribute.
			Assert.Equal( new Version( 1, 0, 0, 0 ), new FastSpawn().GetVersion() );
		}
	}
}

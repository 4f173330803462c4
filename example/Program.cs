namespace renrilix.FastSpawn.Example {
	using System;
	
	using UnityEngine;
	
	//
	// Class : Program
	//
	// Does a game script's part: pools bullets and sparks, spawns them, returns a spark
	// and tears the pools down.
	//
	public static class Program {
		public static void Main() {
			Transform bullet = new GameObject( "Bullet" ).transform;
			Transform spark = new GameObject( "Spark" ).transform;
			FastSpawn fastSpawn = new FastSpawn();
			fastSpawn.Initialize( false );
			
			// Bullets always spawn, cycling through 3 instances
			fastSpawn.CreateInstancePool( bullet, FastSpawn.SpawnType.Always, 3,
				( transform, originalPrefab ) => Console.WriteLine( "created " + transform.name ) );
			
			for( int i = 0; i < 4; ++i ) {
				Transform t = fastSpawn.SpawnObject( bullet, new Vector3( i, 0f, 0f ), Quaternion.identity );
				Console.WriteLine( "spawned " + t.name + " at " + t.position );
			}
			
			// Sparks spawn only while one of 2 is free, else null
			fastSpawn.CreateInstancePool( spark, FastSpawn.SpawnType.IfAvailable, 2, null );
			Transform[] sparks = new Transform[ 3 ];
			
			for( int i = 0; i < sparks.Length; ++i ) {
				sparks[ i ] = fastSpawn.SpawnObject( spark, new Vector3( 0f, i, 0f ), Quaternion.identity );
				Console.WriteLine( "spawned " + ( sparks[ i ] == null ? "null" : sparks[ i ].name ) );
			}
			
			Console.WriteLine( "sparks available: " + fastSpawn.GetAvailableCount( spark ) );
			fastSpawn.UnspawnObject( sparks[ 0 ], spark );
			Console.WriteLine( "sparks available: " + fastSpawn.GetAvailableCount( spark ) );
			
			// Visit every spawned instance
			fastSpawn.IterateSpawnedTransforms( transform => Console.WriteLine( "in use " + transform.name ) );
			
			// Pooling bullets again only writes a notice; then every pool is torn down
			fastSpawn.CreateInstancePool( bullet, FastSpawn.SpawnType.Always, 3, null );
			fastSpawn.DeleteInstancePools();
			
			Console.WriteLine( fastSpawn.GetProductName() + " " + fastSpawn.GetVersion() );
		}
	}
}

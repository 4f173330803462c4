namespace renrilix.FastSpawn {
	using System;
	using System.Reflection;
	using System.Collections.Generic;
	
	using UnityEngine;
	
	//
	// Class : FastSpawn
	//
	// Maintains a collection of pre-instantiated objects, and spawns them in
	// as-needed, rather than instantiating new objects. The intention is two-fold
	// in that it increases performance as well as decreasing GC runs.
	//
	public class FastSpawn {
		// Internal container that will contain a list of available
		// objects to either 1) iterate or 2) enable/disable
		private class FastSpawnContainer {
			public int currentIndex;
			public Transform[] mAllObjects;
			public List<Transform> mEnabledObjects;
			public List<Transform> mDisabledObjects;
			
			public FastSpawnContainer() {}
		}
		
		// Dictionary, where the key is the prefab and the value is the container
		private Dictionary<Transform, FastSpawnContainer> mFastSpawnContainers;
		
		// If true, suppresses any Debug log messages
		private bool mSuppressDebugMessages;
		
		// Denotes if FastSpawn has been initialized
		private bool mInitialized;
		
		// Constructor
		public FastSpawn() {}
		
		// Used to initialize FastSpawn
		public bool Initialize( bool suppressDebugMessages ) {
			// A second call does not replace the existing pools and reports false. All other
			// members expect the dictionary created here.
			if( mInitialized == true ) {
				return false;
			}
			
			mFastSpawnContainers = new Dictionary<Transform, FastSpawnContainer>();
			mSuppressDebugMessages = suppressDebugMessages;
			mInitialized = true;
			
			return mInitialized;
		}
	
	
		// Unloads the FastSpawnContainer
		private void UnloadFastSpawnContainer( FastSpawnContainer container ) {
			// From class internals, free all of 'em
			if( container.mAllObjects != null ) {
				// Objects in the array are never in the enabled or disabled lists, so each
				// instance is destroyed only once.
				foreach( Transform t in container.mAllObjects ) {
					if( t != null ) {
						UnityEngine.Object.Destroy( t.gameObject );
					}
				}
				
				// The references are dropped so that a reused container reports no pool type.
				// Destroy itself is deferred by Unity until the end of the frame.
				container.mAllObjects = null;
			}
			
			// From class internals, free all enabled objects
			if( container.mEnabledObjects != null ) {
				foreach( Transform t in container.mEnabledObjects ) {
					if( t != null ) {
						UnityEngine.Object.Destroy( t.gameObject );
					}
				}
				
				container.mEnabledObjects.Clear();
				container.mEnabledObjects = null;
			}
			
			// From class internals, free all disabled objects
			if( container.mDisabledObjects != null ) {
				foreach( Transform t in container.mDisabledObjects ) {
					if( t != null ) {
						UnityEngine.Object.Destroy( t.gameObject );
					}
				}
				
				container.mDisabledObjects.Clear();
				container.mDisabledObjects = null;
			}
		}
		
	
		// Creates a new instanced object pool from prefab
		public void CreateInstancePool( Transform prefab, SpawnType spawnType, int spawnCount,
									    NewInstanceCreatedDelegate newInstanceCreatedDelegate ) {
			// If doesn't already contain prefab...
			if( !mFastSpawnContainers.ContainsKey( prefab ) ) {
				FastSpawnContainer container = new FastSpawnContainer();
				
				// Add the allocated objects to class internals
				for( int i = 0; i < spawnCount; ++i ) {					
					// In both cases, grab the gameobject and transform and store in
					// allocated container
					GameObject newGO = (GameObject) UnityEngine.Object.Instantiate(
						prefab.gameObject, Vector3.zero, Quaternion.identity );
				
					// Suffixing the loop index makes the names unique, for example "Bullet_0" up
					// to "Bullet_9" for a count of 10.
					newGO.name = prefab.name + "_" + i;
					Transform newTransform = newGO.GetComponent<Transform>();
				
					// If good instance creation, store it
					if( newTransform != null ) {
						if( spawnType == SpawnType.Always ) {
							// The array is allocated lazily but sized to the full spawnCount.
							// Index i then always refers to the i-th instantiation. If a slot's
							// transform is missing, that slot stays null.
							if( container.mAllObjects == null ) {
                                container.mAllObjects = new Transform[ spawnCount ];
                            }
							
							container.mAllObjects[ i ] = newTransform;
						}
						else if( spawnType == SpawnType.IfAvailable ) {
							// Both lists are created together. SpawnObject and UnspawnObject rely
							// on mEnabledObjects being non-null whenever mDisabledObjects is.
							if( container.mDisabledObjects == null ) {
								container.mDisabledObjects = new List<Transform>();
								container.mEnabledObjects = new List<Transform>();
							}
							
							// Otherwise we need to setup disabled / enabled lists and add into
							// the list of disabled objects
							container.mDisabledObjects.Add( newTransform );
						}
						
						// If we have a delegate to call, call it
						if( newInstanceCreatedDelegate != null ) {
							// The callback runs once per stored instance, after the instance has
							// been added to the pool.
							newInstanceCreatedDelegate( newTransform, prefab );
						}
					}
				}
				
				// Add to list
				mFastSpawnContainers.Add( prefab, container );
			}
			// Log / debug output for already pool instantiated
			else {
				// Note: Should only ever be called once, so we check for debug build
				if( Debug.isDebugBuild && mSuppressDebugMessages == false ) {
					// This message is only logged in development builds, and only when debug
					// messages are not suppressed.
					Debug.Log( GetProductName() + " notice: trying to instantiate already " +
						"instantiated prefab" );
				}
			}
		}
		
		
		// Deletes the instanced object pool and all instances
		public void DeleteInstancePool( Transform prefab ) { 
			if( mFastSpawnContainers.ContainsKey( prefab ) ) {
				FastSpawnContainer container = mFastSpawnContainers[ prefab ];
				
				if( container != null ) {
					UnloadFastSpawnContainer( container );
					// The pool is removed only when its container exists. A null entry stays
					// registered under the prefab.
					mFastSpawnContainers.Remove( prefab );
				}
			}
			// Log / debug output for pool not found
			else {
				if( Debug.isDebugBuild && mSuppressDebugMessages == false ) {
					Debug.Log( GetProductName() + " notice: unable to unload prefab " +
						"instances, not found" );
				}
			}
		}
		
		
		// Deletes all instanced object pools and all instances
		public void DeleteInstancePools() {
			// Destroy does not change the dictionary, so enumerating Values here is valid. The
			// dictionary is cleared only once the loop has finished.
			foreach( FastSpawnContainer container in mFastSpawnContainers.Values ) {
				if( container != null ) {
					UnloadFastSpawnContainer( container );
				}
			}
			
			mFastSpawnContainers.Clear();
		}

		
		// Spawns an instanced prefab object into the world and returns the
		// reference
		public Transform SpawnObject( Transform prefab, Vector3 position,
									  Quaternion rotation ) {
			// Both checks cover calls made before Initialize and calls with a null prefab. Either
			// case falls through and returns null.
			if( mFastSpawnContainers != null && prefab != null ) {
				if( mFastSpawnContainers.ContainsKey( prefab ) ) {
					
					// Set our position / rotation, return object
					FastSpawnContainer container = mFastSpawnContainers[ prefab ];
					
					// Null container: return null
					if( container != null ) {
						// If we want to iterate... 
						if( container.mAllObjects != null ) {
							// Pools of type Always cycle through every instance, so a spawn can
							// take over an object that is still in use. With 3 instances the index
							// runs 0, 1, 2, 0, and the fourth spawn moves the first instance
							// again.
							Transform t = container.mAllObjects[ container.currentIndex ];

							// For spawn always types, increment our index to point to next
							// item. If the result points to transform array bounds, set
							// the index to zero for a 'wrap'
							++container.currentIndex;
						
							// The index wraps to zero once it reaches the array length, so it
							// always stays inside the array bounds.
							if( container.currentIndex >= container.mAllObjects.Length ) {
								container.currentIndex = 0;
							}

							// A destroyed instance compares equal to null in Unity. In that case
							// the method returns null, and the next spawn takes the next slot.
							if( t != null ) {
								// Set our position / rotation
								t.position = position;
								t.rotation = rotation;

								return t;	
							}
						}
						// Iterator list null, check for enabled / disable objects to use
						else if( container.mDisabledObjects != null &&
								 container.mDisabledObjects.Count > 0 ) {
							// Get first list element in disabled container, remove from list,
							// add into enabled list, return transform
							Transform t = container.mDisabledObjects[ 0 ];

							// The instance is taken from the front and handed back at the end of
							// the list, so free instances are reused in first-returned, first-out
							// order.
							container.mDisabledObjects.RemoveAt( 0 );
							// UnspawnObject only accepts transforms found in this list. Any
							// instance handed out must be tracked here before it is returned.
							container.mEnabledObjects.Add( t );
							
							// Set our position and rotation as well
							t.position = position;
							t.rotation = rotation;
							
							return t;
						}
					}
				}
			}
			
			// Invalid prefab. Return null.
			return null;
		}
		
		
		// Unspawns an instanced object into pool if spawn type is
		// SpawnType.IfAvailable. If SpawnType.Always, does
		// nothing.
		public void UnspawnObject( Transform transform,
								   Transform originalPrefab ) {
			// Quick guard...
			if( mFastSpawnContainers != null && originalPrefab != null ) {
				if( mFastSpawnContainers.ContainsKey( originalPrefab ) ) {

					FastSpawnContainer container = mFastSpawnContainers[ originalPrefab ];
					
					if( container != null ) {
						// From iterator type, no unsetting necessary, return
						if( container.mAllObjects != null ) {
							// An array is present only for Always pools, and those never track
							// enabled state. Their instances need no return.
							return;
						}
						
						// If has been enabled, remove from enabled list and
						// push into disabled list
						if( container.mEnabledObjects != null ) {
							// Only instances handed out by this pool are moved back. An unknown or
							// already returned transform is ignored, so it cannot be added to the
							// disabled list twice.
							if( container.mEnabledObjects.Contains( transform ) ) {
								container.mEnabledObjects.Remove( transform );
								container.mDisabledObjects.Add( transform );
							}
						}
					}
				}
			}
		
		}
		
		
		// Iterates over spawned items, calling delegate function for each
		public void IterateSpawnedTransforms( SpawnedTransformIterationDelegate
			unspawnCallback ) {
			if( mFastSpawnContainers != null ) {
				// For each container pool...
				foreach( FastSpawnContainer container in
					mFastSpawnContainers.Values ) {
					
					if( container != null ) {
						// Send delegate enabled list
						if( container.mEnabledObjects != null &&
							container.mEnabledObjects.Count > 0 ) {
						
							// Iterating backwards lets the callback call UnspawnObject, which
							// removes the current entry from mEnabledObjects, without skipping or
							// overrunning any element.
							for( int i = container.mEnabledObjects.Count - 1;
								 i >= 0; --i ) {
								Transform t = container.mEnabledObjects[ i ];
							
								if( t != null && unspawnCallback != null ) {
									unspawnCallback( t );
								}
							}
						}

						// Send delegate item list if itemlist directive
						if( container.mAllObjects != null &&
							container.mAllObjects.Length > 0 &&
							unspawnCallback != null ) {
							for( int j = 0; j < container.mAllObjects.Length;
								 ++j ) {
								 Transform t = container.mAllObjects[ j ];
								 
								 if( t != null ) {
									 unspawnCallback( t );
								 }
							}
						}
					}
				}
			}
		}


		// Gets object available count from the prefab pool
		public int GetAvailableCount( Transform prefab ) {
			// Always pools have no disabled list, so this method reports 0 for them even when
			// instances exist.
			if( mFastSpawnContainers != null && prefab != null ) {
				if( mFastSpawnContainers.ContainsKey( prefab ) ) {
					FastSpawnContainer container = mFastSpawnContainers[ prefab ];
					
					// Container not null? Disabled objects not null? And does it have instanced
					// objects? Return that count
					if( container != null && container.mDisabledObjects != null &&
						container.mDisabledObjects.Count > 0 ) {
						return container.mDisabledObjects.Count;
					}
				}
			}
			
			// Something went wrong, return 0
			return 0;
		}

	
		// Returns the version derived from 'AssemblyVersion' tag in
		// 'AssemblyInfo.cs'
		public Version GetVersion() {
			return Assembly.GetExecutingAssembly().GetName().Version;
		}
	
	
		// Returns the product name, derived from 'AssemblyProduct' tag
		// in 'AssemblyInfo.cs'
   		public string GetProductName() {
        	// Only the first AssemblyProductAttribute on the executing assembly is read. Without
        	// one the method returns null, and log lines then begin with an empty name.
        	object[] attributes = Assembly.GetExecutingAssembly().
				GetCustomAttributes( typeof( AssemblyProductAttribute ), false );
        	AssemblyProductAttribute productAttribute = null;

        	if( attributes.Length > 0 ) {
            	productAttribute = attributes[ 0 ] as AssemblyProductAttribute;

            	if( productAttribute != null ) {
            		return productAttribute.Product;
            	}
        	}

        	return null;
		}
	

		// Specifies the type of object allocation from the FastSpawn
		// pool.
		public enum SpawnType {
			// Always spawn objects, this may override and adjust the position of
			// objects that are in use. Ideal for things like bullets or NPCs.
			Always,
			
			// Only if the object is available in the pool (not in use), will
			// the spawned object be returned, otherwise null. This type is ideal
			// for things like effects or objects that need to persist for long
			// periods of time.
			IfAvailable
		}
	
	
		// Delegate, used for sending callback messages to the class user
		// on every new instance of an object creation.
		public delegate void NewInstanceCreatedDelegate( Transform transform, Transform originalPrefab );
		
		
		// Delegate, used for sending spawn messages to user goodness
		public delegate void SpawnDelegate();
		
		
		// Delegate, used for sending unspawn messages to the user
		public delegate void UnspawnDelegate();
		
		
		// Delegate, used for iteration purposes
		public delegate void SpawnedTransformIterationDelegate( Transform transform );
	}
}

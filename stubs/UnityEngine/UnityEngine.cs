// A plain stand-in for the Unity engine's UnityEngine assembly, not the engine. It holds only
// what FastSpawn, its tests and its example call, so that they build and run outside Unity.
// A Unity project uses the engine's own UnityEngine instead.
namespace UnityEngine {
	using System;
	using System.Globalization;
	
	// Base of every engine object. A destroyed object compares equal to null.
	public class Object {
		private bool mDestroyed;
		
		public virtual string name { get; set; }
		
		// Copies the original GameObject into a new one with a Transform of its own
		public static Object Instantiate( Object original, Vector3 position, Quaternion rotation ) {
			GameObject copy = new GameObject( original.name + "(Clone)" );
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			
			return copy;
		}
		
		// Destroys the object at once; a GameObject takes its Transform with it
		public static void Destroy( Object obj ) {
			if( (object) obj != null ) {
				obj.mDestroyed = true;
				
				if( obj is GameObject gameObject ) {
					gameObject.transform.mDestroyed = true;
				}
			}
		}
		
		public static bool operator ==( Object a, Object b ) {
			bool aIsNull = (object) a == null || a.mDestroyed;
			bool bIsNull = (object) b == null || b.mDestroyed;
			
			if( aIsNull || bIsNull ) {
				return aIsNull && bIsNull;
			}
			
			return ReferenceEquals( a, b );
		}
		
		public static bool operator !=( Object a, Object b ) {
			return !( a == b );
		}
		
		public override bool Equals( object other ) {
			return this == ( other as Object );
		}
		
		public override int GetHashCode() {
			return base.GetHashCode();
		}
	}
	
	
	// An object in the scene, holding its Transform
	public class GameObject : Object {
		private Transform mTransform;
		
		public GameObject( string name ) {
			this.name = name;
			mTransform = new Transform( this );
		}
		
		public Transform transform {
			get { return mTransform; }
		}
		
		// The only component a GameObject holds is its Transform
		public T GetComponent<T>() where T : Component {
			return mTransform as T;
		}
	}
	
	
	// A part of a GameObject, named as its GameObject
	public class Component : Object {
		private GameObject mGameObject;
		
		internal Component( GameObject gameObject ) {
			mGameObject = gameObject;
		}
		
		public GameObject gameObject {
			get { return mGameObject; }
		}
		
		public Transform transform {
			get { return mGameObject.transform; }
		}
		
		public override string name {
			get { return mGameObject.name; }
			set { mGameObject.name = value; }
		}
	}
	
	
	// Position and rotation of a GameObject
	public class Transform : Component {
		internal Transform( GameObject gameObject ) : base( gameObject ) {}
		
		public Vector3 position { get; set; }
		
		public Quaternion rotation { get; set; }
	}
	
	
	public struct Vector3 {
		public float x;
		public float y;
		public float z;
		
		public Vector3( float x, float y, float z ) {
			this.x = x;
			this.y = y;
			this.z = z;
		}
		
		public static Vector3 zero {
			get { return new Vector3( 0f, 0f, 0f ); }
		}
		
		public override string ToString() {
			return string.Format( CultureInfo.InvariantCulture, "({0}, {1}, {2})", x, y, z );
		}
	}
	
	
	public struct Quaternion {
		public float x;
		public float y;
		public float z;
		public float w;
		
		public static Quaternion identity {
			get { return new Quaternion { w = 1f }; }
		}
	}
	
	
	// Logging. Every build of the stand-in counts as a development build.
	public static class Debug {
		public static bool isDebugBuild {
			get { return true; }
		}
		
		public static void Log( object message ) {
			Console.WriteLine( message );
		}
	}
}

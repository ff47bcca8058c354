/*
 * Integer x and y pair used like a small vector, with value equality, component-wise addition and
 * subtraction, and conversion to Vector2.
 */
using System;
using UnityEngine;

[Serializable()]
public class Pair: System.IEquatable<Pair>
{
	[SerializeField]
	public int x;
	[SerializeField]
	public int y;
	public Pair()
	{
		x = 0;
		y = 0;
	}
	public Pair(int x, int y)
	{
		this.x = x;
		this.y = y;
	}
	public bool Equals(Pair that)
	{
		// Compares components only, so separate instances with the same x and y are equal.
		if (this.x == that.x && this.y == that.y)
			return true;
		else  
			return false;
	}
	public override string ToString()
	{
		return "(" + x + " " + y + ")";
	}
	public float magnitude
	{
		// Euclidean length as a float, so (3,4) gives 5.
		get{return Mathf.Sqrt(x*x+y*y);}
	}
	public override bool Equals(object obj) 
	{
		// If parameter is null return false.
		if (obj == null)
		{
			return false;
		}
		// If parameter cannot be cast to Pair return false.
		Pair p = obj as Pair;
		if (p == null)
		{
			return false;
		}
		return Equals(p);
	}
	public override int GetHashCode() 
	{
		// Equal pairs always give equal hashes, but (1,2) and (2,1) both hash to 3.
		return (x ^ y); 
	}

	//similar to v3
	public static Pair zero{get{return new Pair(0,0);}}
	public static Pair up{get{return new Pair(0,1);}}
	public static Pair down{get{return new Pair(0,-1);}}
	public static Pair right{get{return new Pair(1,0);}}
	public static Pair left{get{return new Pair(-1,0);}}
	
	
	public Pair Abs()
	{
		return new Pair(Math.Abs(x),Math.Abs(y));
	}
	public Pair Inverse()
	{
		// Swaps the components, so (2,5) becomes (5,2).
		return new Pair(y,x);
	}
	
	//  Mathematical Operators
	public static Pair operator +(Pair c1, Pair c2)
	{
		return new Pair(c1.x + c2.x, c1.y + c2.y);
	}
	public static Pair operator -(Pair c1, Pair c2)
	{
		return new Pair(c1.x - c2.x, c1.y - c2.y);
	}

	// Comparison using ==
	public static bool operator ==(Pair p1, Pair p2)
	{
		// Defined through != so that both operators share the same null handling.
		return !(p1 != p2);
	}

	// Comparison using !=
	public static bool operator !=(Pair p1, Pair p2)
	{
		// If p1 is null
		// and p2 is not null return true.
		// If both are null, return false.
		if( !ReferenceEquals(p1, null)  && !ReferenceEquals(p2,null))
		{
			if( p1.x != p2.x || p1.y != p2.y )
				return true;
		}
		else if(ReferenceEquals(p1,null) && ReferenceEquals(p2,null))
			return false;
		else
			return true;
		// Reached only when both are non-null and both components match.
		return false;
	}
	
	public static implicit operator Vector2(Pair p)
	{
		// Implicit conversion, so a Pair can be passed wherever a Vector2 is expected.
		return new Vector2(p.x,p.y);
	}
	
}

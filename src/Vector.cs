/*
 * Defines float-only structs for vectors, matrices, quaternions, colors and transforms that
 * BattleCore calls exchange with native code; each contains only floats or such structs, so they
 * stay blittable. Vector and Matrix add indexers that map 0 to 3 onto the named fields and throw
 * IndexOutOfRangeException for any other index.
 */
using System;

namespace ZalviDor.BattleCore
{
	///////////////////////////////////////////////////////////
	//
	//	ベクトルの定義。
	//
	///////////////////////////////////////////////////////////
	public struct Vector
	{
		/// <summary>
		/// The declaration order x, y, z, w is both the memory order and the index order used by
		/// the indexer below.
		/// </summary>
		public float x, y, z, w;

		public float this[int index]
		{
			get {
				switch (index)
				{
					case 0: return x;
					case 1: return y;
					case 2: return z;
					case 3: return w;
					default: throw new IndexOutOfRangeException();
				}
			}

			set {
				switch (index)
				{
					case 0: x = value; break;
					case 1: y = value; break;
					case 2: z = value; break;
					case 3: w = value; break;
					default: throw new IndexOutOfRangeException();
				}
			}
		}
	};


	///////////////////////////////////////////////////////////
	//
	//	マトリックスの定義。
	//
	///////////////////////////////////////////////////////////
	public struct Matrix
	{
		public Vector vx, vy, vz, vw;
				
		/// <summary>
		/// Returns a row by value, so a change made to the returned Vector does not reach the
		/// matrix; use the setter or the two-index form instead.
		/// </summary>
		public Vector this[int index]
		{
			get {
				switch (index)
				{
					case 0: return vx;
					case 1: return vy;
					case 2: return vz;
					case 3: return vw;
					default: throw new IndexOutOfRangeException();
				}
			}

			set {
				switch (index)
				{
					case 0: vx = value; break;
					case 1: vy = value; break;
					case 2: vz = value; break;
					case 3: vw = value; break;
					default: throw new IndexOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// The row picks a field and the column goes to that Vector's indexer; for example, m[2,1]
		/// selects vz and then returns vz.y. A row or column outside 0 to 3 throws.
		/// </summary>
		public float this[int row, int col]
		{
			get {
				switch (row)
				{
					case 0: return vx[col];
					case 1: return vy[col];
					case 2: return vz[col];
					case 3: return vw[col];
					default: throw new IndexOutOfRangeException();
				}
			}

			set {
				switch (row)
				{
					// This works because vx is a field of this struct, so the Vector indexer
					// setter changes the field in place. Writing m[0][col] = v instead would
					// change only the copy returned by the one-index indexer.
					case 0: vx[col] = value; break;
					case 1: vy[col] = value; break;
					case 2: vz[col] = value; break;
					case 3: vw[col] = value; break;
					default: throw new IndexOutOfRangeException();
				}
			}
		}
	};


	///////////////////////////////////////////////////////////
	//
	//	クォータニオンの定義。
	//
	///////////////////////////////////////////////////////////
	public struct Quaternion
	{
		public float x, y, z, w;
	};


	///////////////////////////////////////////////////////////
	//
	//	カラーの定義。
	//
	///////////////////////////////////////////////////////////
	public struct Color
	{
		public float r, g, b, a;
	};


	///////////////////////////////////////////////////////////
	//
	//	トランスフォームの定義。ポインタでコピーするのでblittableのまま。
	//
	///////////////////////////////////////////////////////////
	public struct Transform
	{
		public Vector translate;
		public Quaternion rotate;
		public Vector scale;
	};
}

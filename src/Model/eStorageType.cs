/*
 * Storage kinds for products: NONE at zero, then barn, silo and toolkit.
 */
using Model;
using UnityEngine;

namespace Model
{
	public enum eStorageType
	{
        NONE = 0,
		BARN,
		SILO,
		TOOLKIT
	}

}

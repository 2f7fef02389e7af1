/*
 * Two plain value types that bundle the strings Mdl, ID and Lng with an integer Ref; TypedRsc also
 * carries an RscType and otherwise matches Rsc field for field.
 */
using System;

namespace Brironix.UISigma.Behaviour
{
	public struct Rsc
	{
		public Rsc (string strMdl, string strID, string strLng)
		{
			Mdl = strMdl;
			ID = strID;
			Lng = strLng;
			// The shorter constructors set Ref to -1, but a default-constructed struct has Ref 0
			// and null strings.
			Ref = -1;
		}

		public Rsc (string strMdl, string strID, string strLng, int intRef)
		{
			Mdl = strMdl;
			ID = strID;
			Lng = strLng;
			Ref = intRef;
		}

		public string Mdl;
		public string ID;
		public string Lng;
		public int Ref;
	}

	public struct TypedRsc
	{
		public TypedRsc (RscType rsctype, string strMdl, string strID, string strLng)
		{
			Type = rsctype;
			Mdl = strMdl;
			ID = strID;
			Lng = strLng;
			Ref = -1;
		}

		public TypedRsc (RscType rsctype, string strMdl, string strID, string strLng, int intRef)
		{
			Type = rsctype;
			Mdl = strMdl;
			ID = strID;
			Lng = strLng;
			Ref = intRef;
		}

		public RscType Type;
		public string Mdl;
		public string ID;
		public string Lng;
		public int Ref;
	}
}

/*
 * Callback taking a reference package and a path; returns nothing.
 */
using System;

namespace Welnovel.Reference.Dialog
{
	public delegate void SaveReferenceAction(ReferencePackage package, String path);
}

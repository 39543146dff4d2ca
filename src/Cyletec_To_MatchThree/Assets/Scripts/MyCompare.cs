/*
 * Orders boxed integers for ArrayList.Sort by unboxing both for Compare.
 */
using UnityEngine;
using System.Collections;

public partial class MyCompare : IComparer{
	int IComparer.Compare(object num1, object num2) {
		int iNum1 =(int)num1;
		int iNum2 =(int)num2;
		return Compare(iNum1, iNum2);
	}
}

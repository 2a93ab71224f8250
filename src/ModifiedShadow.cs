/*
 * Shadow variant whose ApplyShadow copies each vertex in start..end onto the list's end and turns
 * the original slot into the offset, tinted shadow, so shadow vertices come before the unshadowed
 * ones.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ModifiedShadow: Shadow{
	protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y){
		UIVertex vt;
		int count = verts.Count + end - start;
		if(verts.Capacity < count){ verts.Capacity = count; }
		for(int i = start; i < end; i++){
			vt = verts[i];
			verts.Add(vt);
			Vector3 v = vt.position;
			v.x += x; v.y += y; vt.position = v;
			Color32 shadowColor = color;
			if(useGraphicAlpha){
				byte a = shadowColor.a;
				UIVertex v1 = verts[i];
				shadowColor.a = (byte) ((a*v1.color.a) / 255);
			}
			vt.color = shadowColor;
			verts[i] = vt;
		}
	}
}

/*
 * Sprite that builds its geometry through UISprite's Fill from the atlas sprite's outer rectangle
 * and its border-trimmed inner rectangle, then shifts the fourth vertex and its UV coordinate
 * upward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UICustomSprite : UISprite
{
    public UICustomSprite() { }

    public override void OnFill(List<Vector3> verts, List<Vector2> uvs, List<Color> cols)
    {
        Texture tex = mainTexture;
        if (tex == null) return;
        if (mSprite == null) mSprite = atlas.GetSprite(spriteName);
        if (mSprite == null) return;

        Rect outer = new Rect(mSprite.x, mSprite.y, mSprite.width, mSprite.height);
        Rect inner = new Rect(mSprite.x + mSprite.borderLeft, mSprite.y + mSprite.borderTop, mSprite.width - mSprite.borderLeft - mSprite.borderRight, mSprite.height - mSprite.borderBottom - mSprite.borderTop);

        outer = NGUIMath.ConvertToTexCoords(outer, tex.width, tex.height);
        inner = NGUIMath.ConvertToTexCoords(inner, tex.width, tex.height);

        Int32 offset = verts.Count;
        Fill(verts, uvs, cols, outer, inner);

        float outerVerty = 0.015f;
        // The shift is 0.015 of the summed heights of the first two vertices: y values -50 and 50
        // give 100 × 0.015 = 1.5 units; the UV shift scales the gap between the first two UVs' v
        // values the same way.
        float vDistOuter = (Mathf.Abs(verts[0].y) + Mathf.Abs(verts[1].y)) * outerVerty;
        verts[3] = new Vector3(verts[3].x, verts[3].y + vDistOuter);

        float uvDistOuter = Mathf.Abs(uvs[0].y - uvs[1].y) * outerVerty;
        uvs[3] = new Vector2(uvs[3].x, uvs[3].y + uvDistOuter);
    }
}

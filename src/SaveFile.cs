/*
 * Serializable records for a saved layout: image bytes, size and a list of points. Vectors are
 * kept as strings in Vector2.ToString("0.000") form, e.g. (1.5, 2) becomes "(1.500, 2.000)", which
 * GlobeClass.StringToVector2 reads back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public struct HXFile
{
    public Byte[] HXImage;
    public string HXSize;
    public List<HXFPointInformation> Points;

    public HXFile(Byte[] _hxImage, Vector2 _hxSize, List<HXFPointInformation> _points)
    {
        HXImage = _hxImage;
        HXSize = _hxSize.ToString("0.000");
        Points = _points;
    }
}
[Serializable]
public struct HXFPointInformation
{
    public string Position;
    public string Name;
    public string Text;

    public HXFPointInformation(Vector2 _position, string _name, string _text)
    {
        Position = _position.ToString("0.000");
        Name = _name;
        Text = _text;
    }
}

/*
 * Holds one wall outline as a list of points parsed from a comma-separated string of integer x,y
 * pairs divided by 10. MapBuilder uses each wall's points as one path on the wall collider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Wall
{
    public List<Vector2> Points;

    public Wall() {}

    public void Destroy()
    {
        if (this.Points != null) {
            this.Points.Clear();
        }
        this.Points = null;
    }

    public bool FromFileStrV0(string str)
    {
        String[] numbers = str.Split(',');
        int numXs = numbers.Length;
        // At least three points (six numbers) and an even count are required, so "0,0,10,0,10,10"
        // gives (0,0), (1,0) and (1,1).
        if (numXs < 6 || numXs % 2 != 0) {
            Debug.LogError("Can't parse the wall from string '" + str + "' - the number of params (" + numXs + ") was wrong");
            return false;
        }

        this.Points = new List<Vector2>();
        for (int i = 0; i < numXs; i += 2)
        {
            int xPos = int.Parse(numbers[i]);
            int yPos = int.Parse(numbers[i + 1]);
            this.Points.Add(new Vector2(xPos / 10.0f, yPos / 10.0f));
        }

        return true;
    }

    public override string ToString()
    {
        return "[Wall points:" + this.Points.Count + "]";
    }
}

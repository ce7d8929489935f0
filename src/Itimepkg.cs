/*
 * Contract for packages carrying a read-write time tag.
 */
using MyCode;
using UnityEngine;

public interface Itimepkg
{
    float Timetag
    {
        get; set;
    }
}

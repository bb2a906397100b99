/*
 * Declares an empty PropertyAttribute marker that carries no data of its own.
 */
using UnityEngine;

public class ReadOnlySOAttribute : PropertyAttribute
{

}

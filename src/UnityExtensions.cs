using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class UnityExtensions
{
    /// <summary>
    /// Every T on the active scene's roots and all their descendants.
    /// </summary>
    public static IEnumerable<T> GetAllObjectsOfTypeInCurrentScene<T>() where T : Component
    {
        return GetAllChildObjectsOfType<T>(SceneManager.GetActiveScene());
    }

    /// <summary>
    /// Gets all objects, children of game objects onthis scene, of given type
    /// </summary>
    /// <typeparam name="T">Component type to find</typeparam>
    /// <param name="scene">Scene to explore</param>
    /// <returns></returns>
    public static IEnumerable<T> GetAllChildObjectsOfType<T>(this Scene scene) where T : Component
    {
        // Depth-first: a root's own components come before its descendants'. Nothing is scanned
        // until the result is enumerated.
        var roots = scene.GetRootGameObjects();
        foreach (var root in roots)
        {
            foreach (var comp in root.GetComponents<T>())
            {
                yield return comp;
            }

            foreach (var comp in root.transform.GetAllChildObjectsOfType<T>())
            {
                yield return comp;
            }
        }
    }

    /// <summary>
    /// Gets all objects, children of the given component, of given type
    /// </summary>
    /// <typeparam name="T">Component type to find</typeparam>
    /// <param name="component">Component to explore</param>
    /// <returns></returns>
    public static IEnumerable<T> GetAllChildObjectsOfType<T>(this Component component) where T : Component
    {
        // Descendants only; the component's own GameObject is not included. Child A and all its
        // descendants come before child B.
        var parent = component.transform;
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                var child = parent.GetChild(i);
                foreach (var comp in child.GetComponents<T>())
                {
                    yield return comp;
                }

                foreach (var comp in GetAllChildObjectsOfType<T>(child))
                {
                    yield return comp;
                }
            }
        }
    }

    public static string GetPath(this Component component)
    {
        return GetPath(component.transform);
    }

    public static string GetPath(this GameObject gameobject)
    {
        return GetPath(gameobject.transform);
    }

    /// <summary>
    /// Root first, joined by "/": a Button under Panel under Canvas gives "Canvas/Panel/Button".
    /// </summary>
    static string GetPath(Transform transform)
    {
        string path = transform.name;
        while (transform.parent != null)
        {
            transform = transform.parent;
            path = transform.name + "/" + path;
        }
        return path;
    }
}

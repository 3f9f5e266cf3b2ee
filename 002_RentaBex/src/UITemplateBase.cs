/*
 * Maps a component in another template's hierarchy to the same-typed component at the same
 * relative path under this root.
 */
using UnityEngine;

public abstract class UITemplateBase {
	public GameObject root;

	/// <summary>
	/// Builds the slash-separated path from root down to node, walking at most 30 parents; empty
	/// when node is root.
	/// </summary>
	private static string GetPath(Transform root, Transform node)
	{
		string path = string.Empty;
		for (int i = 0; i < 30; i++)
		{
			if (node == root)
			{
				return path;
			}
			if (node)
			{
				path = ((i == 0) ? node.name : (node.name + "/" + path));
				node = node.parent;
				continue;
			}
			break;
		}
		return path;
	}

	protected T FindComponent<T>(UITemplateBase template, T component) where T : Component
	{
		Transform transform = root.transform.Find(GetPath(template.root.transform, component.transform));
		if (!transform)
		{
			transform = root.transform;
		}
		return transform.GetComponent<T>();
	}
}

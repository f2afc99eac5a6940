/*
 * Shows menus as a stack under MenusParent. Start gathers every MenuBehaviour beneath it,
 * including inactive ones, and hides them all. Open<T> pushes the first menu whose exact runtime
 * type is T, hides the previous top menu and the footer, then fires OnMenuOpen. Each close pops
 * the top menu and shows the one beneath. When the stack empties, it enables the main camera,
 * restores the footer and fires OnMenusClosed. The string overloads resolve a type name through
 * reflection for callers that have only a name.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class MenuController : MonoBehaviourSingleton<MenuController>
{
	public Transform MenusParent;
	public Transform FooterUIParent;
	public Button CloseButton;
	public bool IsMenuOpen = false;

	public static Action<MenuBehaviour> OnMenuOpen;
	public static Action OnMenusClosed;

	List<MenuBehaviour> m_allMenus = new List<MenuBehaviour>();
	Stack<MenuBehaviour> m_menusStack = new Stack<MenuBehaviour>();

	public void Start()
	{
		// Only menus found here can be opened later, so every menu must sit under MenusParent at
		// Start.
		MenusParent.GetComponentsInChildren(true, m_allMenus);
		MenusParent.gameObject.SetActive(false);
		foreach (MenuBehaviour m in m_allMenus)
		{
			m.gameObject.SetActive(false);
		}
	}

	public static T Open<T>(bool showCloseButton = true) where T : MenuBehaviour
	{
		if (typeof(T) == typeof(MenuBehaviour))
		{
			Debug.LogWarning("Wrong menu type");
		}

		// The match is on exact type, so a subclass of T is not found, and the first match in
		// child order wins.
		MenuBehaviour menu = Instance.m_allMenus.Find((x) => x.GetType() == typeof(T));

		if (menu == null)
		{
			Debug.LogWarning("Not found menu " + typeof(T));
			return menu as T;
		}

		Instance.OpenMenu(menu, showCloseButton);
		return menu as T;
	}

	public static void Close()
	{
		Instance.CloseCurrentMenu();
	}

	public void Open(string type)
	{
		var t = Type.GetType(type);

		// The Static | Public flags exclude the instance Open(string), so only the generic Open<T>
		// is found. The name must be one that Type.GetType resolves to a MenuBehaviour type.
		System.Reflection.MethodInfo methodInfo = typeof(MenuController).GetMethod("Open", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
		System.Reflection.MethodInfo generic = methodInfo.MakeGenericMethod(t);
		generic.Invoke(this, new object[] { true });
	}

	public void OpenWithoutCloseButton(string type)
	{
		var t = Type.GetType(type);

		System.Reflection.MethodInfo methodInfo = typeof(MenuController).GetMethod("Open", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
		System.Reflection.MethodInfo generic = methodInfo.MakeGenericMethod(t);
		generic.Invoke(this, new object[] { false });
	}

	public static void CloseAll()
	{
		MenuController i = Instance;
		// This keeps popping until the stack is empty, so OnClose runs on every open menu,
		// starting from the top.
		while (i.m_menusStack.Count > 0)
		{
			i.CloseCurrentMenu();
		}
	}

	public void CloseButtonPress()
	{
		CloseCurrentMenu();
	}

	void OpenMenu(MenuBehaviour menu, bool showCloseButton = true)
	{
		// Only the top menu is compared, so reopening it is ignored, but a menu of the same type
		// lower in the stack can be pushed again.
		if ((m_menusStack.Count > 0) && (m_menusStack.Peek().GetType() == menu.GetType()))
		{
			return;
		}

		FooterUIParent.gameObject.SetActive(false);
		MenusParent.gameObject.SetActive(true);
		CloseButton.gameObject.SetActive(showCloseButton);

		if (m_menusStack.Count > 0)
		{
			// The covered menu is hidden but stays on the stack, so closing the new menu shows it
			// again.
			m_menusStack.Peek().gameObject.SetActive(false);
		}

		m_menusStack.Push(menu);
		menu.gameObject.SetActive(true);
		menu.OnOpen();

		IsMenuOpen = true;

		if (OnMenuOpen != null)
			OnMenuOpen(menu);

	}

	void CloseCurrentMenu()
	{
		if (m_menusStack.Count > 0)
		{
			MenuBehaviour menu = m_menusStack.Pop();
			menu.gameObject.SetActive(false);

			// The close button is shown again after every close, even when the revealed menu was
			// opened without it.
			CloseButton.gameObject.SetActive(true);

			if (m_menusStack.Count == 0)
			{
				// This needs an object tagged MainCamera that has a Camera component.
				GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>().enabled = true;

				MenusParent.gameObject.SetActive(false);
				FooterUIParent.gameObject.SetActive(true);

				IsMenuOpen = false;

				if (OnMenusClosed != null)
					OnMenusClosed();
			}
			else
			{
				m_menusStack.Peek().gameObject.SetActive(true);
			}

			// OnClose runs after the next menu is shown or the closed events have fired.
			menu.OnClose();
		}
		else
		{
			Debug.LogWarning("No open menu!");
		}
	}

    public void OnGameReset()
    {
        CloseAll();
    }

}

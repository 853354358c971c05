/*
 * Survives scene loads holding the menu objects; only the first instance registers itself as
 * GameManager.menuList.
 */
using UnityEngine;

public class MenuList : MonoBehaviour {
	public GameObject mainMenu, mainMenuWithoutBook, levelSelectMenu, scoreBoard, creditMenu;
	
	void Awake(){
		DontDestroyOnLoad(this);
		if(!GameManager.menuList){
			GameManager.menuList = this;
		}
	}
}

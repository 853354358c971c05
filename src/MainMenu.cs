using UnityEngine;

/// <summary>
/// The main menu book. TitleScreen keeps it shut until its intro ends and then opens it through
/// Menu.transition, the same way as the menu page inside it.
/// </summary>
public class MainMenu : Menu {
}

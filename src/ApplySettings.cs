/*
 * Restores the player's touch-control layout from PlayerPrefs when the object starts. Start treats
 * the "firstTime" key as a flag. On the first run it writes default sizes and positions for the
 * button zones and the joystick, then applies them. On later runs it reads the stored values back.
 * Both paths copy each stored scale into both axes of a zone's sizeCm and its X and Y into posCm,
 * replace layout box 5 of the TouchController on this object, and finish with Layout(). The
 * TouchController must be on the same GameObject, and CFInput.ctrl must already hold every zone
 * named here.
 */
using UnityEngine;

public class ApplySettings : MonoBehaviour {
    /// <summary>
    /// Set in Start. Apply and ApplyDefaultSettings both write its layout boxes and call its
    /// Layout, so they depend on this being assigned first.
    /// </summary>
    private TouchController joystick;
    // Use this for initialization
    void Start () {
        joystick = GetComponent<TouchController>();
        
        // The flag is stored before the defaults are written, so every later start takes the Apply
        // branch and reads back the keys written below.
        if (!PlayerPrefs.HasKey("firstTime"))
        {
            PlayerPrefs.SetInt("firstTime", 1);

            ApplyDefaultSettings();
        }
        else
        {
            Apply();
        }

        
	}

    /// <summary>
    /// Pushes the saved settings into the controls. PlayerPrefs.GetFloat returns 0 for a missing
    /// key, so a zone whose keys were never written would get size 0 at position 0,0. Writing every
    /// key on the first run through ApplyDefaultSettings keeps that from happening.
    /// </summary>
    private void Apply()
    {
        // Replaces entry 5 with a new box built from the stored joystick X and Y. The change is
        // only picked up when Layout() runs at the end of this method.
        joystick.layoutBoxes[5] = new TouchController.LayoutBox("Bottom-Right-Qrtr", PlayerPrefs.GetFloat("joystickXpos"), PlayerPrefs.GetFloat("joystickYpos"), 0.5f, 0.5f, TouchController.LayoutAnchor.BOTTOM_RIGHT);

        TouchZone fire_left = CFInput.ctrl.GetZone("FireLeft");
        // ApplyDefaultSettings never writes "leftFireButton", and GetInt returns 0 for a missing
        // key. The left fire zone therefore stays hidden until a value of 1 is stored under that
        // key.
        if(PlayerPrefs.GetInt("leftFireButton") == 1)
            fire_left.Show();
        else
            fire_left.Hide();


        TouchZone bomb = CFInput.ctrl.GetZone("Throw");
        // One scale value feeds both width and height, so each zone stays square. For example, the
        // default bombScale of 0.9 gives a sizeCm of 0.9 by 0.9.
        bomb.sizeCm.x = PlayerPrefs.GetFloat("bombScale");
        bomb.sizeCm.y = PlayerPrefs.GetFloat("bombScale");
        bomb.posCm.y = PlayerPrefs.GetFloat("bombY");
        bomb.posCm.x = PlayerPrefs.GetFloat("bombX");

        TouchZone reload = CFInput.ctrl.GetZone("Reload");
        reload.sizeCm.x = PlayerPrefs.GetFloat("reloadScale");
        reload.sizeCm.y = PlayerPrefs.GetFloat("reloadScale");
        reload.posCm.y = PlayerPrefs.GetFloat("reloadY");
        reload.posCm.x = PlayerPrefs.GetFloat("reloadX");

        TouchZone zoom = CFInput.ctrl.GetZone("Aim");
        zoom.sizeCm.x = PlayerPrefs.GetFloat("zoomScale");
        zoom.sizeCm.y = PlayerPrefs.GetFloat("zoomScale");
        zoom.posCm.y = PlayerPrefs.GetFloat("zoomY");
        zoom.posCm.x = PlayerPrefs.GetFloat("zoomX");


        TouchZone switch_w = CFInput.ctrl.GetZone("changeWeapon");
        switch_w.sizeCm.x = PlayerPrefs.GetFloat("switchWeaponScale");
        switch_w.sizeCm.y = PlayerPrefs.GetFloat("switchWeaponScale");
        switch_w.posCm.y = PlayerPrefs.GetFloat("switchWeaponY");
        switch_w.posCm.x = PlayerPrefs.GetFloat("switchWeaponX");

        TouchZone switch_w2 = CFInput.ctrl.GetZone("changeWeapon");
        switch_w2.sizeCm.x = PlayerPrefs.GetFloat("switchWeaponScale");
        switch_w2.sizeCm.y = PlayerPrefs.GetFloat("switchWeaponScale");
        switch_w2.posCm.y = PlayerPrefs.GetFloat("switchWeaponY");
        switch_w2.posCm.x = PlayerPrefs.GetFloat("switchWeaponX");



        TouchZone jump = CFInput.ctrl.GetZone("Jump");
        jump.sizeCm.x = PlayerPrefs.GetFloat("jumpScale");
        jump.sizeCm.y = PlayerPrefs.GetFloat("jumpScale");
        jump.posCm.y = PlayerPrefs.GetFloat("jumpY");
        jump.posCm.x = PlayerPrefs.GetFloat("jumpX");

        TouchZone fire = CFInput.ctrl.GetZone("Fire");
        fire.sizeCm.x = PlayerPrefs.GetFloat("fireScale");
        fire.sizeCm.y = PlayerPrefs.GetFloat("fireScale");
        fire.posCm.y = PlayerPrefs.GetFloat("fireY");
        fire.posCm.x = PlayerPrefs.GetFloat("fireX");

        // This fetches the same "FireLeft" zone as fire_left above. Here it also receives its
        // stored size and position, whether it is shown or hidden.
        TouchZone fireLeft = CFInput.ctrl.GetZone("FireLeft");
        fireLeft.sizeCm.x = PlayerPrefs.GetFloat("fireLeftScale");
        fireLeft.sizeCm.y = PlayerPrefs.GetFloat("fireLeftScale");
        fireLeft.posCm.y = PlayerPrefs.GetFloat("fireLeftY");
        fireLeft.posCm.x = PlayerPrefs.GetFloat("fireLeftX");

        // Runs last, after every zone and layout box has been updated, so the controller lays out
        // with the new values.
        joystick.Layout();
    }

    /// <summary>
    /// Writes the default layout to PlayerPrefs, then applies it by reading those same keys back,
    /// so the stored and applied values agree. Where a key is written more than once, the last
    /// write is what gets read: switchWeaponScale ends at 0.9, not 0.7.
    /// </summary>
    private void ApplyDefaultSettings()
    {
        PlayerPrefs.SetFloat("joystickXpos", 0.5f);
        PlayerPrefs.SetFloat("joystickYpos", 0.5f);

        PlayerPrefs.SetFloat("bombScale", 0.9f);
        PlayerPrefs.SetFloat("bombScale", 0.9f);

        PlayerPrefs.SetFloat("bombY", -3.92f);
        PlayerPrefs.SetFloat("bombX", 0.9f);

        

        PlayerPrefs.SetFloat("reloadScale", 0.9f);
        PlayerPrefs.SetFloat("reloadScale", 0.9f);

        PlayerPrefs.SetFloat("reloadY", -1.2f);
        PlayerPrefs.SetFloat("reloadX", -0.5f);

        PlayerPrefs.SetFloat("zoomScale", 0.9f);
        PlayerPrefs.SetFloat("zoomScale", 0.9f);

        PlayerPrefs.SetFloat("zoomY", -1.25f);
        PlayerPrefs.SetFloat("zoomX", 0.8f);

        PlayerPrefs.SetFloat("switchWeaponScale", 0.7f);
        PlayerPrefs.SetFloat("switchWeaponScale", 0.7f);

        PlayerPrefs.SetFloat("switchWeaponY", -2.5f);
        PlayerPrefs.SetFloat("switchWeaponX", 1f);

        PlayerPrefs.SetFloat("switchWeaponScale", 0.9f);
        PlayerPrefs.SetFloat("switchWeaponScale", 0.9f);

        PlayerPrefs.SetFloat("switchWeaponY", -2.5f);
        PlayerPrefs.SetFloat("switchWeaponX", 1f);

        PlayerPrefs.SetFloat("jumpScale", 0.9f);
        PlayerPrefs.SetFloat("jumpScale", 0.9f);

        PlayerPrefs.SetFloat("jumpY", 0f);
        PlayerPrefs.SetFloat("jumpX", -1f);

        PlayerPrefs.SetFloat("fireScale", 1.3f);
        PlayerPrefs.SetFloat("fireScale", 1.3f);

        PlayerPrefs.SetFloat("fireY", 0f);
        PlayerPrefs.SetFloat("fireX", 0.5f);

        PlayerPrefs.SetFloat("fireLeftScale", 0.9f);
        PlayerPrefs.SetFloat("fireLeftScale", 0.9f);

        PlayerPrefs.SetFloat("fireLeftY", 0f);
        PlayerPrefs.SetFloat("fireLeftX", -11.5f);

        TouchZone bomb = CFInput.ctrl.GetZone("Throw");
        bomb.sizeCm.x = PlayerPrefs.GetFloat("bombScale");
        bomb.sizeCm.y = PlayerPrefs.GetFloat("bombScale");
        bomb.posCm.y = PlayerPrefs.GetFloat("bombY");
        bomb.posCm.x = PlayerPrefs.GetFloat("bombX");

        TouchZone reload = CFInput.ctrl.GetZone("Reload");
        reload.sizeCm.x = PlayerPrefs.GetFloat("reloadScale");
        reload.sizeCm.y = PlayerPrefs.GetFloat("reloadScale");
        reload.posCm.y = PlayerPrefs.GetFloat("reloadY");
        reload.posCm.x = PlayerPrefs.GetFloat("reloadX");

        TouchZone zoom = CFInput.ctrl.GetZone("Aim");
        zoom.sizeCm.x = PlayerPrefs.GetFloat("zoomScale");
        zoom.sizeCm.y = PlayerPrefs.GetFloat("zoomScale");
        zoom.posCm.y = PlayerPrefs.GetFloat("zoomY");
        zoom.posCm.x = PlayerPrefs.GetFloat("zoomX");


        TouchZone switch_w = CFInput.ctrl.GetZone("changeWeapon");
        switch_w.sizeCm.x = PlayerPrefs.GetFloat("switchWeaponScale");
        switch_w.sizeCm.y = PlayerPrefs.GetFloat("switchWeaponScale");
        switch_w.posCm.y = PlayerPrefs.GetFloat("switchWeaponY");
        switch_w.posCm.x = PlayerPrefs.GetFloat("switchWeaponX");

        TouchZone switch_w2 = CFInput.ctrl.GetZone("changeWeapon");
        switch_w2.sizeCm.x = PlayerPrefs.GetFloat("switchWeaponScale");
        switch_w2.sizeCm.y = PlayerPrefs.GetFloat("switchWeaponScale");
        switch_w2.posCm.y = PlayerPrefs.GetFloat("switchWeaponY");
        switch_w2.posCm.x = PlayerPrefs.GetFloat("switchWeaponX");



        TouchZone jump = CFInput.ctrl.GetZone("Jump");
        jump.sizeCm.x = PlayerPrefs.GetFloat("jumpScale");
        jump.sizeCm.y = PlayerPrefs.GetFloat("jumpScale");
        jump.posCm.y = PlayerPrefs.GetFloat("jumpY");
        jump.posCm.x = PlayerPrefs.GetFloat("jumpX");

        TouchZone fire = CFInput.ctrl.GetZone("Fire");
        fire.sizeCm.x = PlayerPrefs.GetFloat("fireScale");
        fire.sizeCm.y = PlayerPrefs.GetFloat("fireScale");
        fire.posCm.y = PlayerPrefs.GetFloat("fireY");
        fire.posCm.x = PlayerPrefs.GetFloat("fireX");

        TouchZone fireLeft = CFInput.ctrl.GetZone("FireLeft");
        fireLeft.sizeCm.x = PlayerPrefs.GetFloat("fireLeftScale");
        fireLeft.sizeCm.y = PlayerPrefs.GetFloat("fireLeftScale");
        fireLeft.posCm.y = PlayerPrefs.GetFloat("fireLeftY");
        fireLeft.posCm.x = PlayerPrefs.GetFloat("fireLeftX");

        


        // Set after the zones and just before Layout(), in the same order as Apply. The default
        // joystick X and Y stored above are both 0.5.
        joystick.layoutBoxes[5] = new TouchController.LayoutBox("Bottom-Right-Qrtr", PlayerPrefs.GetFloat("joystickXpos"), PlayerPrefs.GetFloat("joystickYpos"), 0.5f, 0.5f, TouchController.LayoutAnchor.BOTTOM_RIGHT); 

        joystick.Layout();
    }

}

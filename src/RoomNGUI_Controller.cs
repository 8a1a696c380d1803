/*
 * Drives the in-room NGUI screens: pause with team lists, gameplay HUD, and armory, with a
 * joystick shown only on mobile while play is visible. Update waits for rc, then runs a one-time
 * setup that picks TDM or FFA panels and links chat and buy menu to rc. After that it refreshes
 * the HUD labels and action reports every frame. Team lists are rebuilt by the ShowTeams
 * coroutine. Armory buttons go through BuyWeapon, which needs bm from that setup pass. reklamBas
 * counts calls and schedules an interstitial ad at a stored threshold.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RoomNGUI_Controller : MonoBehaviour
{
	[Header("NGUI Mode Screen")]
	public GameObject pauseScreen;
	public GameObject armoryScreen;
	public GameObject gamePlayScreen;
	public GameObject menu_tdm;
	public GameObject menu_ffa;
	public GameObject scroll_tdm;
	public GameObject scroll_ffa;
	public GameObject board_TDM;
	public GameObject board_DM;

	[Header("NGUI Labels")]
	public UILabel lbl_RoomDetails; 
	public UILabel lbl_DeltaTeam;
	public UILabel lbl_BravoTeam;
	public UILabel lbl_DeathmatchText;
	public UILabel lbl_Time;
	public UILabel lbl_Money;
	public UILabel lbl_Health;
	public UILabel lbl_Ammo;
	public UILabel lbl_hint_Armory;
	public UILabel lbl_hint_Respawn;
	public UILabel lbl_SwatPoint;
	public UILabel lbl_ChaosPoint;
	public UILabel lbl_Rating;
	public UILabel lbl_armoryMoney;

	[Header("NGUI Scroll Items")]
	public GameObject delta_scroll;
	public GameObject bravo_scroll;
	public GameObject dm_scroll;
	
	public GameObject delta_grid;
	public GameObject bravo_grid; 
	public GameObject dm_grid; 
	
	public GameObject delta_scroll_player; 
	public GameObject bravo_scroll_player;
	public GameObject dm_scroll_player;

	[Header("NGUI Scroll Items")]
	public GameObject btnArmory;

	[Header("Armory Tabs")]
	public GameObject primary_Screen;
	public GameObject secondary_Screen;
	public GameObject special_Screen;

	[Header("Report Screen")]
	public GameObject report_scroll;
	public GameObject report_grid;
	public GameObject report_prefab;

	public GameObject sniperScope;
    
	/// <summary>
	/// Row counter and next row y for DisplayTeamPlayers; both are reset at the start of each call.
	/// </summary>
	private int sira;
	private float yPos;

	private bool isRefreshing;
	/// <summary>
	/// Set by the first Update pass once rc exists; guards the one-time panel and link setup.
	/// </summary>
	public bool isSetted;
	public bool isMobile;

	public RoomController rc;
	private MultiplayerChat mc;
	private BuyMenu bm;
	public GameObject joystick;

   	void Start()
	{
		mc = GetComponent<MultiplayerChat> ();
		// The keys array is replaced with five entries before reklamBas and Update read stored
		// values through GetInt.
		EncryptedPlayerPrefs.keys = new string[5];
		EncryptedPlayerPrefs.keys[0] = "KEY_PLACEHOLDER_1";
		EncryptedPlayerPrefs.keys[1] = "KEY_PLACEHOLDER_2";
		EncryptedPlayerPrefs.keys[2] = "KEY_PLACEHOLDER_3";
		EncryptedPlayerPrefs.keys[3] = "KEY_PLACEHOLDER_4";
		EncryptedPlayerPrefs.keys[4] = "KEY_PLACEHOLDER_5";

		// Device models containing "iPad" get the gameplay screen moved to local y = 140, keeping
		// x and z.
		if (SystemInfo.deviceModel.Contains ("iPad")) 
		{
			Vector3 temp = gamePlayScreen.transform.localPosition;
			temp.y = 140f;
			gamePlayScreen.transform.localPosition = temp;
		}

		UM_AdManager.Init();
		UM_AdManager.StartInterstitialAd ();
        reklamSayac = 0;
	}
    /// <summary>
    /// Number of reklamBas calls since the last scheduled ad.
    /// </summary>
    int reklamSayac;
   
    /// <summary>
    /// The first call after a reset loads an interstitial, and the call whose count equals the
    /// stored "kacOlum" value schedules the show and resets to 0. With kacOlum 3: call 1 loads,
    /// call 3 shows two seconds later, call 4 loads again. With kacOlum 1, load and show happen on
    /// the same call. With a stored value below 1 the count only grows, so no ad is shown.
    /// </summary>
    public void reklamBas()
    {
         
        reklamSayac++;
         
        if (reklamSayac==1)
        {
            UM_AdManager.LoadInterstitialAd();
        }
        if(reklamSayac==EncryptedPlayerPrefs.GetInt("kacOlum"))
        {
            StartCoroutine(reklamIcinBekle());
            reklamSayac = 0;
            print("reklam bas");
        }
        print("reklam sayac" + reklamSayac + " kacolum:" + EncryptedPlayerPrefs.GetInt("kacOlum"));
    }
    IEnumerator reklamIcinBekle()
    {
        yield return new WaitForSeconds(2f);
         
        UM_AdManager.ShowInterstitialAd();
    }
    
	public void act_CloseBoard()
	{
		pauseScreen.SetActive (false);
		gamePlayScreen.SetActive (true);
		armoryScreen.SetActive (false);
		
		if (isMobile) 
		{
			joystick.gameObject.SetActive(true);
		}
	}
		
	/// <summary>
	/// Delta joins team 1 and Bravo team 2. Deathmatch also uses team 1, and ShowTeams reads
	/// teamAPlayers for the FFA list.
	/// </summary>
	public void act_DeltaJoin()
	{
		rc.PrepareRespawn (1, true);
		pauseScreen.SetActive (false);
		btnArmory.SetActive (true);

		if (isMobile) 
		{
			joystick.gameObject.SetActive(true);
		}
	}
	
	public void act_BravoJoin()
	{
		rc.PrepareRespawn (2, true);
		pauseScreen.SetActive (false);
		btnArmory.SetActive (true);

		if (isMobile) 
		{
			joystick.gameObject.SetActive(true);
		}
	}

	public void act_DeathmatcjJoin()
	{
		rc.PrepareRespawn (1, true);
		pauseScreen.SetActive (false);
		btnArmory.SetActive (true);

		if (isMobile) 
		{
			joystick.gameObject.SetActive(true);
		}
	}
	
	public void act_Refresh()
	{
		StartCoroutine(ShowTeams());
	}
	
	/// <summary>
	/// The leavingRoom flag on rc is set before the leave request is sent.
	/// </summary>
	public void act_LeaveRoom()
	{
		rc.leavingRoom = true;
		pauseScreen.SetActive (false);
		PhotonNetwork.LeaveRoom ();
	}
	
	public void act_GamePlay_Pause()
	{
		pauseScreen.SetActive (true);
		gamePlayScreen.SetActive (false);
		armoryScreen.SetActive (false);
		StartCoroutine (triggerRefreshPlayerList());

		if (isMobile) 
		{
			joystick.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Runs ShowTeams 0.1 s later, after the pause screen has been activated.
	/// </summary>
	IEnumerator triggerRefreshPlayerList()
	{
		yield return new WaitForSeconds(0.1f);
		
		StartCoroutine(ShowTeams());
	}
	
	public void act_GamePlay_Armory()
	{
		armoryScreen.SetActive (true);
		pauseScreen.SetActive (false);
		gamePlayScreen.SetActive (false);

		if (isMobile) 
		{
			joystick.gameObject.SetActive(false);
		}
	}

	public void act_Armory_Close()
	{
		armoryScreen.SetActive (false);
		pauseScreen.SetActive (false);
		gamePlayScreen.SetActive (true);

		if (isMobile) 
		{
			joystick.gameObject.SetActive(true);
		}
	}

	public void act_Armory_Primary()
	{
		primary_Screen.SetActive (true);
		secondary_Screen.SetActive (false);
		special_Screen.SetActive (false);
	}
	
	public void act_Armory_Secondary()
	{
		primary_Screen.SetActive (false);
		secondary_Screen.SetActive (true);
		special_Screen.SetActive (false);
	}

	public void act_Armory_Special()
	{
		primary_Screen.SetActive (false);
		secondary_Screen.SetActive (false);
		special_Screen.SetActive (true);
	}

	/// <summary>
	/// Each armory button passes the bm list and slot type: 1 primary, 2 secondary, 3 special. It
	/// also passes an index into that list; for example AK47 is index 4 of primaryWeaponsTmp.
	/// </summary>
	public void act_Primary_AK47()
	{
		Debug.Log("AK47");
		BuyWeapon(bm.primaryWeaponsTmp, 1, 4);
	}

	public void act_Primary_M16()
	{
		Debug.Log("M16");
		BuyWeapon(bm.primaryWeaponsTmp, 1, 3);
	}

	public void act_Primary_MK11()
	{
		Debug.Log("MK11");
		BuyWeapon(bm.primaryWeaponsTmp, 1, 6);
	}

	public void act_Primary_HK()
	{
		print("HK");
		BuyWeapon(bm.primaryWeaponsTmp, 1, 1);
	}

	public void act_Primary_UMP40()
	{
		print("UMP40");
		BuyWeapon(bm.primaryWeaponsTmp, 1, 0);
	}

	public void act_Primary_REMINGTON870()
	{
		print("remington");
		BuyWeapon(bm.primaryWeaponsTmp, 1, 2);
	}

	public void act_Primary_AWP05()
	{
		print("AWP05");
		BuyWeapon(bm.primaryWeaponsTmp, 1, 5);
	}

	public void act_Secondary_USP()
	{
		BuyWeapon(bm.secondaryWeaponsTmp, 2, 0);
	}

	public void act_Secondary_M9()
	{
		BuyWeapon(bm.secondaryWeaponsTmp, 2, 1);
	}

	public void act_Special_KNIFE()
	{
		BuyWeapon(bm.specialWeaponsTmp, 3, 0);
	}

	private void BuyWeapon(List<PlayerWeapons.WeaponSet> weaponList, int weaponType, int weaponIndex )
	{
		print(weaponList[weaponIndex].weaponCost);
		if (rc.GetCash() >= GameSettings.cnst - weaponList[weaponIndex].obfuscatedPrice)
		{
			if (weaponType == 1)
			{
				bm.selectedPrimary = weaponIndex;
				rc.SubstractCash(1);
			}
			if (weaponType == 2)
			{
				bm.selectedSecondary = weaponIndex;
				rc.SubstractCash(2);
			}
			if (weaponType == 3)
			{
				bm.selectedSpecial = weaponIndex;
				rc.SubstractCash(3);
			}
			
			// Without a player object, only the selection in bm is kept and no weapon is applied.
			if (rc.ourPlayer)
			{
				bm.lastSelectedWeapon = weaponType;
				bm.InvokeApplyWeapon();
			}
			
			act_Armory_Close();
		}
	}

	/// <summary>
	/// A zero-second wait still defers the rebuild to a later frame. TDM fills the delta and bravo
	/// grids from the two team lists, and FFA fills only the dm grid. Any other mode string
	/// rebuilds nothing.
	/// </summary>
	public IEnumerator ShowTeams()
	{
        yield return new WaitForSeconds(0f);

        if (rc.currentGameMode == "TDM")
        {
            print("oyun tdm");
            DisplayTeamPlayers(rc.teamAPlayers, delta_grid, delta_scroll, delta_scroll_player);
            DisplayTeamPlayers(rc.teamBPlayers, bravo_grid, bravo_scroll, bravo_scroll_player);
        }
		
		if (rc.currentGameMode == "FFA")
		{
            print("oyun dm");
            DisplayTeamPlayers(rc.teamAPlayers, dm_grid, dm_scroll, dm_scroll_player);
		}
	}
	
	/// <summary>
	/// Nothing runs until rc is assigned. The setup pass treats every mode other than "TDM" as FFA
	/// for panel choice. It also cross-links chat and rc, takes bm from rc, enables chat and opens
	/// the pause screen.
	/// </summary>
	void Update()
	{
		if (rc == null) return ;
		
		if (!isSetted)
		{
			if (rc.currentGameMode == "TDM")
			{
				menu_ffa.SetActive(false);
				scroll_ffa.SetActive(false);
				
				menu_tdm.SetActive(true);
				scroll_tdm.SetActive(true);
				
				board_TDM.SetActive(true);
				board_DM.SetActive(false);
			}
			else
			{
				menu_ffa.SetActive(true);
				scroll_ffa.SetActive(true);
				
				menu_tdm.SetActive(false);
				scroll_tdm.SetActive(false);
				
				board_TDM.SetActive(false);
				board_DM.SetActive(true);
			}

			lbl_RoomDetails.text = "Room Name: " + PhotonNetwork.room.name + "       Total Players: " + PhotonNetwork.room.playerCount;
			mc.rc = rc;
			rc.mc = mc;
			bm = rc.bm;
			mc.enabled = true;
			pauseScreen.SetActive(true);
			
			isSetted = true;
		}
		
		if (isSetted)
		{
			int deaths = EncryptedPlayerPrefs.GetInt("deaths");
			int kills = EncryptedPlayerPrefs.GetInt("kills");

			// Rating is 1500 plus stored kills minus stored deaths: 12 kills and 5 deaths show
			// 1507.
			lbl_Rating.text = (1500 + kills - deaths).ToString();
            print(kills+" "+deaths);
			lbl_Time.text = rc.roundTimeString;
			// The HUD and armory money labels show the same value, GameSettings.cnst minus
			// rc.totalCash.
			lbl_Money.text = (GameSettings.cnst - rc.totalCash).ToString();
			lbl_armoryMoney.text = (GameSettings.cnst - rc.totalCash).ToString();
			lbl_Health.text = rc.currentHP.ToString();

			if (rc.currentGameMode == "TDM")
			{
				lbl_SwatPoint.text = rc.teamAScore.ToString();
				lbl_ChaosPoint.text = rc.teamBScore.ToString();
			}

			// Ammo updates only for a living player with a selected weapon; otherwise the label
			// keeps its last text.
			if ((rc.ourPlayer) && (!rc.ourPlayer.playerKilled) && (rc.ourPlayer.playerWeapons.currentSelectedWeapon))
			{
				lbl_Ammo.text = rc.ourPlayer.playerWeapons.currentSelectedWeapon.wSettings.bulletsPerClip.ToString() + " / " + rc.ourPlayer.playerWeapons.currentSelectedWeapon.wSettings.reserveBullets.ToString();
			}
			
			// The armory hint appears only on the gameplay screen, when there is no player or
			// purchase time remains. The seconds suffix needs both a player and time left.
			if((!rc.ourPlayer) || (rc.timeToPurchase > 0 ))
			{
				//default text override
				if(gamePlayScreen.activeSelf)
				{
					string tmpString = "Tap ARMORY to open buy menu";
					tmpString += ((rc.timeToPurchase > 0) && rc.ourPlayer) ? " - " + rc.timeToPurchase.ToString() + " seconds left" : string.Empty;
					lbl_hint_Armory.text = tmpString;
				}
				else
				{
					lbl_hint_Armory.text = string.Empty;
				}
			}
			else 
			{
				lbl_hint_Armory.text = string.Empty;
			}
			
			// A respawn time of -1 or lower clears the respawn hint.
			if (rc.currentRespawnTime > -1)
			{
				lbl_hint_Respawn.text = "You will respawn in: " + rc.currentRespawnTime.ToString() + " seconds";
			}
			else
			{
				lbl_hint_Respawn.text = string.Empty;
			}

			// Report rows are destroyed and recreated every frame, one per entry in
			// rc.actionReports.
			DisplayActionReports(report_grid, report_scroll, report_prefab);
		}

		// isRefreshing is only ever set to true, so this starts ShowTeams on the first Update
		// alone. Later rebuilds come from pause, Tab and act_Refresh.
		if (!isRefreshing)
		{
			isRefreshing = true;
			StartCoroutine(ShowTeams());
		}

		// Tab opens the pause screen like act_GamePlay_Pause but rebuilds teams at once and leaves
		// the joystick as it is.
		if (Input.GetKeyDown(KeyCode.Tab))
		{
			pauseScreen.SetActive (true);
			gamePlayScreen.SetActive (false);
			armoryScreen.SetActive (false);
			StartCoroutine(ShowTeams());
		}
	}

	/// <summary>
	/// The grid is cleared, then one row per player is added from scrollPlayer, anchored edge to
	/// edge on scroll. Rows stack down from y = -40 in steps of 50, so the third player sits at
	/// -140. An empty team leaves the grid empty. The first four UILabels in a row receive name,
	/// Kills, Deaths and Ping, so the prefab's label order matters. Each player needs those three
	/// keys in customProperties.
	/// </summary>
	private void DisplayTeamPlayers(List<PhotonPlayer>teamTmp, GameObject grid, GameObject scroll, GameObject scrollPlayer)
	{
		yPos = -40;
		sira = 0;
		
		NGUITools.DestroyChildren(grid.transform);
		
		if (teamTmp.Count == 0)
		{
			print("boş takım");
			
		}
		else
		{
			print("takım boş değil");
			
			for (int i = 0; i < teamTmp.Count; i++)
			{
				GameObject t = NGUITools.AddChild(grid, scrollPlayer);
				t.GetComponent<UIRect>().leftAnchor.target = scroll.transform;
				t.GetComponent<UIRect>().rightAnchor.target = scroll.transform;
				
				t.GetComponent<UIRect>().leftAnchor.absolute = 0;
				t.GetComponent<UIRect>().rightAnchor.absolute = 0;
				
				t.name = "_PlayerPrefab" + sira;
				
				UILabel lblPlayerName = t.GetComponentsInChildren<UILabel>() [0];
				lblPlayerName.text = teamTmp[i].name;
				
				UILabel lblPlayerKill = t.GetComponentsInChildren<UILabel>() [1];
				lblPlayerKill.text = teamTmp[i].customProperties["Kills"].ToString();
				
				UILabel lblPlayerDeaths = t.GetComponentsInChildren<UILabel>() [2];
				lblPlayerDeaths.text = teamTmp[i].customProperties["Deaths"].ToString();
				
				UILabel lblPlayerPing = t.GetComponentsInChildren<UILabel>() [3];
				lblPlayerPing.text = teamTmp[i].customProperties["Ping"].ToString();
				
				t.transform.localScale = new Vector3(1,1,1);
				t.transform.localPosition = new Vector3(0, yPos, 0);
				
				sira++;
				yPos += -50;
			}
		}
	}
	
	private void DisplayActionReports(GameObject grid, GameObject scroll, GameObject prefab)
	{
		NGUITools.DestroyChildren(grid.transform);
		
		for (int i = 0; i < rc.actionReports.Count; i++)
		{
			GameObject t = NGUITools.AddChild(grid, prefab);
			t.GetComponent<UIRect>().leftAnchor.target = scroll.transform;
			t.GetComponent<UIRect>().rightAnchor.target = scroll.transform;
			
			t.GetComponent<UIRect>().leftAnchor.absolute = 0;
			t.GetComponent<UIRect>().rightAnchor.absolute = 0;
			
			t.name = "_ReportPrefab" + sira;
			
			UILabel lblActionReport = t.GetComponentsInChildren<UILabel>() [0];
			lblActionReport.text = rc.actionReports[i].leftText + " " + rc.actionReports[i].middleText + " " + rc.actionReports[i].rightText;
			
			t.transform.localScale = new Vector3(1,1,1);
			// Report rows stack down from y = 60 in steps of 30: report 0 sits at 60 and report 2
			// at 0.
			t.transform.localPosition = new Vector3(0, 60 + i * -30, 0);
		}
	}
}

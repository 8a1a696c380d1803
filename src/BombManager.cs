/*
 * Runs a networked bomb with a fuse. Every client counts the fuse down in Update and, when it
 * reaches zero, runs Explode once, which swaps the bomb graphic for its effect. Only the owner's
 * copy sends damage RPCs to tagged players within radius, and five seconds later the owner
 * destroys the networked object. OnPhotonSerializeView streams the fuse, position and rotation
 * from the owner, and the other clients ease toward them.
 */
using UnityEngine;
using System.Collections;

public class BombManager : MonoBehaviour {

    public float radius;
    public int damage;

    public float explodeTime;

    /// <summary>
    /// Keeps Explode to a single run even though explodeTime keeps falling below zero on every
    /// later frame.
    /// </summary>
    bool isExploded = false;

    public GameObject bombFX;
    public GameObject bombGrap;

    /// <summary>
    /// Last pose received from the owner. Remote copies move toward it in Update.
    /// </summary>
    Vector3 correctPos;
    Quaternion correctRot;
   
     void Update () {

        explodeTime -= Time.deltaTime;
        if (explodeTime <= 0 && !isExploded)
        {
            isExploded = true;
            Explode();
        }


        if (!GetComponent<PhotonView>().isMine)
        {
            // Covers a fraction deltaTime*5 of the remaining gap each frame, about 0.08 at 60 fps,
            // so remote bombs glide between network updates instead of jumping.
            transform.position = Vector3.Lerp(transform.position, correctPos, Time.deltaTime*5);
            transform.rotation = Quaternion.Lerp(transform.rotation, correctRot, Time.deltaTime * 5);

            
        }
   
	}

    void Explode()
    {
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");

        bombFX.SetActive(true);
        bombGrap.SetActive(false);

        foreach (GameObject p in players)
        {

            if(Vector3.Distance(p.transform.position, transform.position) < radius  )
            {
                print(gameObject.transform.position - transform.position);
                // Every client runs Explode on its own copy, but only the owner's copy sends this RPC,
                // so each player in range is damaged once.
                if (GetComponent<PhotonView>().isMine)
                {
                    p.GetComponent<PhotonView>().RPC("DamageRemote", PhotonTargets.All, new int[]{45, damage, 2 }, GetComponent<PhotonView>().owner.ID);
                }

            }

        }

        StartCoroutine(destroyBomb());
    }

    IEnumerator destroyBomb()
    {
        yield return new WaitForSeconds(5);

        if (GetComponent<PhotonView>().isMine)
        {

            PhotonNetwork.Destroy(gameObject);
        }
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {

            // The writes and reads must stay in the same order: fuse, then position, then
            // rotation. Changing one side without the other breaks the casts on receive.
            stream.SendNext(explodeTime);

            stream.SendNext(transform.position);

            stream.SendNext(transform.rotation);

        }
        else
        {
            // Overwrites the local countdown, so a remote copy's fuse tracks the owner's.
            explodeTime = (float)stream.ReceiveNext();

            correctPos = (Vector3)stream.ReceiveNext();
            correctRot = (Quaternion)stream.ReceiveNext();
        }
    }
}

/*
 * On ball contact, awards one diamond, plays a sound, and runs a short burst: the mesh is hidden
 * while particles play for 0.6 seconds, then the parent is deactivated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Diamond : MonoBehaviour
{
    public ParticleSystem effect;
    public MeshRenderer mesh;

    void OnTriggerEnter(Collider col)
    {
        // The ball is recognised by its GameObject name, not by a tag.
        if (col.gameObject.name == "Ball")
        {
            TopBar.instance.UpdateDiamond(1);
            SoundManager.instance.PlayDiamond();
            StartCoroutine(BrustEffect());
        }
    }
    IEnumerator BrustEffect()
    {
        mesh.enabled = false;
        effect.Play();
        yield return new WaitForSeconds(0.6f);
        // The mesh is re-enabled before the parent is hidden, so the diamond is visible again if
        // the parent is reactivated.
        mesh.enabled = true;
        gameObject.transform.parent.gameObject.SetActive(false);
    }
}

/*
 * Bundles one block's game object, material, animator, particle modules and text mesh in a single
 * struct, and defines tag and play-mode enums.
 */
using UnityEngine;

public struct Block
{
    public GameObject obj;
    public GameObject sq;
    public Material ma;
    public PlatformJoker pj;
    public Animator anim;
    public ParticleSystem ps;
    public ParticleSystem.EmissionModule psEmi;
    public ParticleSystem.MainModule psMain;
    public ParticleSystem.SizeOverLifetimeModule psSize;
    public TextMesh text;
}

public enum GAMETAG
{
    BlockClone = 0,
    Block,
    Perfect,
    Tree
}

public enum GAME_PLAY
{
    NORMAL = 0,
    GRID2,
    GRID3
}

/*
 * Shows one step of a star challenge, which needs a given number of prestige bosses beaten,
 * together with a boss portrait rendered into a texture. Setup supplies the dependencies. If the
 * count is already met, it renders the boss that completed the step after a delay. Otherwise it
 * waits until the player is one win short and then uses the current boss. A count subscription
 * switches the complete/incomplete and available/unavailable objects.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class StarChallengeStepManager : MonoBehaviour
{
	[SerializeField] GameObject InComplete, Complete, Avail, UnAvail;
	[SerializeField] Text StepText;
	[SerializeField] Image Img;

	PlayerData player;
	private BossRunner bossRunner;
	private RenderToTexture renderToTexture;
	private AvatarManager avatarMgr;
	int bossesBeatReq;

	public void Setup(PlayerData p, BossRunner br, AvatarManager am, RenderToTexture rt, int bbr)
	{
		player = p;
		bossRunner = br;
		bossesBeatReq = bbr;
		avatarMgr = am;
		renderToTexture = rt;
		StepText.text = bossesBeatReq.ToString();
		int beatenCount = player.PrestigeBosses.Count;
		if(beatenCount >= bossesBeatReq)
		{
			// The delay of bossesBeatReq + 1 frames makes steps with different requirements render
			// on different frames. Index bossesBeatReq - 1 picks the boss that met the
			// requirement, e.g. PrestigeBosses[2] for a requirement of 3.
			Observable.Return(true).DelayFrame(bossesBeatReq + 1)
				.TakeUntilDestroy(this).Subscribe(_ => setupFromAvatar(player.PrestigeBosses[bossesBeatReq - 1])).AddTo(this);
		}
		else
		{
			setupFromNextBoss();
		}

		player.PrestigeBosses.ObserveCountChanged(true).Subscribe(count =>
		{
			Complete.SetActive(count >= bossesBeatReq);
			InComplete.SetActive(count < bossesBeatReq);
			// A step counts as available once it is done or is the next one, e.g. a count of 2
			// makes step 3 available but not step 4.
			Avail.SetActive(bossesBeatReq <= count + 1);
			UnAvail.SetActive(bossesBeatReq > count + 1);
		}).AddTo(this);
	}

	void setupFromAvatar(Avatar avatar)
	{
		var bossObject = avatarMgr.CreateBossAvatar(avatar, renderToTexture.ContentNode).gameObject;
		bossObject.transform.localPosition = new Vector3(0f, -8.5f, 0f);
		var t = renderToTexture.RenderFromCamera(bossObject);
		bossObject.DestroyAndNotify();
		// The material is copied so that setting the texture does not change other Images that
		// share the original.
		var mat = new Material(Img.material);
		mat.SetTexture("_MainTex", t);
		Img.material = mat;
	}

	void setupFromNextBoss()
	{
		// ObserveCountChanged(true) also emits the current count, so this fires at once if the
		// player is already one short. After a frame it takes the first non-null current boss
		// avatar.
		player.PrestigeBosses.ObserveCountChanged(true).Where(c => c == bossesBeatReq-1).Take(1)
			.DelayFrame(1).TakeUntilDestroy(this)
			.SelectMany(_ =>  bossRunner.CurrentBossAvatar.Where(ca => ca != null).Take(1))
			.Subscribe(av => setupFromAvatar(av)).AddTo(this);
	}
}

/*
 * Plays the gacha opening animation through a SpriteStudio parts root found on a child object, and
 * reports its end to the GacyaMainScript two levels up. Update searches the children every frame
 * until it finds a root, then installs FinishAnimationCallBack as that root's end hook.
 * playAnimation does nothing before then, and only the end of animation 1 triggers setCallBackEnd.
 */
using UnityEngine;

/// <summary>
/// ガチャガチャ！
/// </summary>
public class Gacya : MonoBehaviour {
	
	public Script_SpriteStudio_PartsRoot ssroot = null; // SS5プレイヤーコンポーネント
	
	#region 基本処理
	void Update(){
		if( null == this.ssroot )
		{
			// SS5プレイヤー未登録ならば、登録する
			SetScriptSpriteStudioPartsRoot();
		}
	}
	#endregion
	
	#region 実行
	/// <summary>
	/// 開閉再生
	/// </summary>
	public void playAnimation()
	{
		//Null
		if( null == this.ssroot ){
			return;
		}
		
		this.ssroot.AnimationPlay(
			1,
			1,
			-1,
			0.0f,
			Script_SpriteStudio_PartsRoot.PlayStyle.NORMAL,
			string.Empty,
			System.Int32.MinValue,
			string.Empty,
			System.Int32.MaxValue
		);
	}
	#endregion
	
	#region SS5コンポーネントの設定 
	/// <summary>
	/// SSRootコンポーネントの割り当て
	/// </summary>
	private void SetScriptSpriteStudioPartsRoot()
	{

		int childCount = this.transform.childCount;
		// スクリプトコンポーネントをプレハブ内部から検索
		UnityEngine.Transform child = null;
		// The loop stops at the first direct child carrying the component; deeper descendants are
		// not searched.
		for(int i = 0 ; i < childCount && null == this.ssroot ; i++)
		{
			child = this.transform.GetChild(i);
			this.ssroot = child.gameObject.GetComponent<Script_SpriteStudio_PartsRoot>();
		}

		// スクリプトコンポーネントのフック関数を差し替え
		if(null != this.ssroot)
		{ 
			//終了時の関数のセット
			this.ssroot.FunctionPlayEnd = this.FinishAnimationCallBack;
		}
    }
	#endregion
	
	/// <summary>
	/// ガチャフェードアウトEND
	/// </summary>
	public bool FinishAnimationCallBack(GameObject objCtl)
	{

		if(ssroot.AnimationNo == 1){
			transform.parent.parent.gameObject.GetComponent<GacyaMainScript>().setCallBackEnd();		
		}
		
		return true;
	}
}

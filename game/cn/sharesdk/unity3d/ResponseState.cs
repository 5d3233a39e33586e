/*
 * Numbers response states from 0 to 4 and lists social network types.
 */
namespace cn.sharesdk.unity3d
{
	public enum ResponseState
	{
		Begin = 0,
		Success = 1,
		Fail = 2,
		Cancel = 3,
		BeginUPLoad = 4,
			
	}
	
	
	
}

public enum SocialType
{
	Odnoklassniki,
	Facebook,
	NoneSocialType
}

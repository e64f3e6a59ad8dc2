// The weibo (micro-blog) services a share goes to.
public enum WeiboShareKind
{
	Sina = 0,
	Tencent = 1,
}

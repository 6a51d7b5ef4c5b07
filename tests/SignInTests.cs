using Xunit;

public class SignInTests : TestBase
{
	[Fact]
	public void SignInIsKeptEncryptedInTheRegistryAndReused()
	{
		AppConfig conf = new AppConfig();
		Assert.Contains("frob=" + conf.flickr_frob, conf.GetAuthUrl());
		string token = conf.GetAuthToken();
		Assert.NotEqual("", token);
		Assert.Equal("alice", conf.username);
		Assert.True(conf.CheckAuthToken());
		try
		{
			Assert.True(conf.WriteAuthRegistry());
			AppConfig next = new AppConfig();
			Assert.Equal("alice", next.username);
			Assert.Equal(token, next.flickr.AuthToken);
			Assert.NotEqual("", next.reg_auth);
			Assert.DoesNotContain(token, next.reg_auth);
			Assert.True(next.CheckAuthToken());
		}
		finally
		{
			conf.RemoveAuthRegistry();
		}
		Assert.Equal("", new AppConfig().username);
	}

	[Fact]
	public void UnauthorizedFrobOrUnknownTokenIsRefused()
	{
		AppConfig conf = new AppConfig();
		// Without GetAuthUrl first, the token is expected empty.
		Assert.Equal("", conf.GetAuthToken());
		Assert.Equal("", conf.username);
		conf.flickr.AuthToken = "made-up";
		Assert.False(conf.CheckAuthToken());
		Assert.Null(conf.GetPhotoSets());
	}
}

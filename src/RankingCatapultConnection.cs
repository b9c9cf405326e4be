/*
 * Requests world, country, friends or league rankings from the server. Every reply is forwarded
 * through the single SignalOnGetPlayersRanking event, tagged with the RankingType of the request
 * that produced it. An invalid reply is forwarded as a null ranking with RankingType.NONE. With
 * several requests pending, listeners tell the replies apart by that tag.
 */
using UnityEngine;

public class RankingCatapultConnection
{
	public delegate void SignalOnGetPlayersRankingHandler(RankingDTO rankingDTO, RankingType rankingType);
	public event SignalOnGetPlayersRankingHandler SignalOnGetPlayersRanking;


	public RankingCatapultConnection()
	{

	}
	
	
	public void Destroy()
	{

	}
	
	
	public bool GetWorldRanking(bool currentRanking)
	{
		// The payload is the bare bool flag rather than a DTO.
		return ObvoVan.Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.ranking.Ranking", currentRanking, _onWorldRanking);
	}


	public bool GetCountryRanking(CountryRankingDTO countryRankingDTO)
	{
		return ObvoVan.Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.ranking.CountryRanking", countryRankingDTO, _onCountryRanking);
	}


	public bool GetFriendsRanking(FriendsRankingDTO friendsRankingDTO)
	{
		return ObvoVan.Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.ranking.FriendsRanking", friendsRankingDTO, _onFriendsRanking);
	}



	public bool GetLeagueRanking(LeagueRankingDTO leagueRankingDTO)
	{
		return ObvoVan.Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.ranking.LeagueRanking", leagueRankingDTO, _onLeagueRanking);
	}
	


	/// <summary>
	/// Each of the four callbacks follows this same shape and differs only in the RankingType it
	/// reports.
	/// </summary>
	private void _onWorldRanking(ObvoVan.CEventDTO dto)
	{
		if (!dto.Validate<RankingDTO>(true, true))
		{
			// Failure is reported as NONE rather than WORLD, so the kind of the failed request is
			// not passed on.
			SignalOnGetPlayersRanking(null, RankingType.NONE);
			return;
		}

		SignalOnGetPlayersRanking((RankingDTO) dto.Attachment, RankingType.WORLD);
	}


	private void _onCountryRanking(ObvoVan.CEventDTO dto)
	{
		if (!dto.Validate<RankingDTO>(true, true))
		{
			SignalOnGetPlayersRanking(null, RankingType.NONE);
			return;
		}
	
		SignalOnGetPlayersRanking((RankingDTO) dto.Attachment, RankingType.COUNTRY);
	}
	
	
	private void _onFriendsRanking(ObvoVan.CEventDTO dto)
	{
		if (!dto.Validate<RankingDTO>(true, true))
		{
			SignalOnGetPlayersRanking(null, RankingType.NONE);
			return;
		}
	
		SignalOnGetPlayersRanking((RankingDTO) dto.Attachment, RankingType.FRIENDS);
	}
	

	private void _onLeagueRanking(ObvoVan.CEventDTO dto)
	{
		if (!dto.Validate<RankingDTO>(true, true))
		{
			SignalOnGetPlayersRanking(null, RankingType.NONE);
			return;
		}
	
		SignalOnGetPlayersRanking((RankingDTO) dto.Attachment, RankingType.LEAGUE);
	}
}

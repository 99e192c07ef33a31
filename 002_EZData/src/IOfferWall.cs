/*
 * Contract each offer wall provider implements: set up from a configuration, show the wall, query,
 * save and restore points, and raise events when points arrive or the wall closes.
 */
using System;
using UnityEngine;

public interface IOfferWall
{
	/// <summary>
	/// Passes the points earned with the provider flag that granted them.
	/// </summary>
	event Action<int, OfferWallProviders> on_points_received_event;
	event Action on_offerwall_closed_event;
	
	Advertiser get_advertiser();
	
	void initialize(AdvertisingConfiguration config);
	void shutdown();
	
	void on_enable();
	void on_disable();
	
	void show_offerwall();
	void start_point_query();
	void restore_point_data();
	void save_point_data();
	void action_complete(string action_id);
}

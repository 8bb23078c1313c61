/*
 * Fills a small weather panel once it loads: it requests the configured weather URL through
 * HttpHelper and, in the callback, parses the JSON reply and writes the city and a
 * weather-plus-wind line into two text blocks. Transport failures and parse exceptions are logged,
 * while a reply whose message is not "success" is ignored without a log entry.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Newtonsoft.Json;
using Evritra.BigData;
using SpeedBall.Common;
using Newtonsoft.Json.Linq;
using SpeedBall.Model;

namespace SpeedBall.Widget
{
    /// <summary>
    /// Logic for WCWeather.xaml
    /// </summary>
    public partial class WCWeather : UserControl
    {
        public WCWeather()
        {
            InitializeComponent();

          
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The designer also raises Loaded, and returning here keeps it from issuing a network
            // request.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            UpdateWeather();
        }
        private void UpdateWeather()
        {
            HttpHelper.AsyncUrlData(ConfigFacade.GetInstance().GetWeatherUrl(), CBGetHttpData);
            
        }

        private void CBGetHttpData(bool state, string content)
        {
            if (!state)
            {
                LogHelper.WriteLog(content);
                return;
            }

            try
            {
                
                JObject messageString = JObject.Parse(content);

                // A missing message key or any value other than "success" leaves both text blocks
                // as they were.
                if (messageString["message"]==null ||  messageString["message"].Value<string>() != "success")
                {
                    return;
                }

                city.Text = messageString["data"]?["location"]["city"].Value<string>();

                weatherInfo.Text = messageString["data"]?["weather"]["weather"].Value<string>() + "  " + messageString["data"]?["weather"]["wind_direction"].Value<string>();

            }
            catch(Exception ex)
            {
                LogHelper.WriteLog(ex.Message);
            }


        }
    }
}

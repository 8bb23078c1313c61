{
  "url_baidu_home": "https://www.baidu.com/?tn=PARTNER_ID&ch=12",
  "url_baidu_search": "https://www.baidu.com/s?tn=PARTNER_ID&ch=11&ie=UTF-8&wd=",
  "url_baidu_suggestion": "https://suggestion.baidu.com/su?wd=$1&cb=window.baidu.sug",
  "url_baidu_open": "https://www.baidu.com/s?ie=UTF-8&wd=",
  "url_home": "https://show.vendor.example/PCManager/smatrAid.html?",
  "url_weather": "https://show.vendor.example/PCManager/weather",
  "url_union_search": [ { "Url": "https://www.baidu.com/s?ie=UTF-8&wd=" } ],
  "url_suggestion": [],
  "display_time": 10,
  "display_percent": 80,
  "menu_big": [
    { "Title": "极速模式", "Command": "cmd_speed" },
    { "Title": "深度加速", "Command": "cmd_deep" },
    { "Title": "垃圾清理", "Command": "cmd_clean" },
    { "Title": "皮肤中心", "Command": "cmd_skin" }
  ],
  "menu_small": [
    { "Title": "游戏中心", "Command": "cmd_gamecenter" },
    { "Title": "联想视频", "Command": "cmd_video" }
  ],
  "pop": [
    { "mt": "*", "btns": [
      { "title": "游戏设置", "category": "p_gamesetting", "command": "cmd_gamesetting", "param": "" },
      { "title": "联想视频", "category": "p_video", "command": "cmd_video", "param": "" },
      { "title": "游戏中心", "category": "p_gamecenter", "command": "cmd_gamecenter", "param": "" }
    ] }
  ]
}

-- A game script: reads the joystick, makes a Lua class and talks to the server.
local joystick = CS.XXEngine.JoystickData()
joystick.x, joystick.y = 0.6, 0.8
joystick.power = math.sqrt(joystick.x ^ 2 + joystick.y ^ 2)
print(string.format("joystick power %.2f", joystick.power))

local LuaTools = CS.XXEngine.Lua.LuaTools
local Player = LuaTools.NewLuaClass("Player")
function Player:Greet()
    return "hello, " .. self.name
end
local player = LuaTools.NewTable("Player")
player.name = "hero"
print(player:Greet())

local SNetMgr = CS.XXEngine.Net.SNetMgr
SNetMgr.ReceiveCallBack = function(packet)
    print("received packet " .. packet.id .. ": " .. packet.data)
    SNetMgr.Disconnect()
end
SNetMgr.Init("127.0.0.1")
SNetMgr.Connect(nil, 9000, function()
    print("connected")
    SNetMgr.SendMessage({id = 1, data = "hello, server"})
end)

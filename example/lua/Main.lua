-- The example host's Lua: runs typed lines as Lua and prints what the game's callbacks receive.
Game = {}

function Game.OnConsoleMessage(line)
    local chunk, err = load(line)
    if not chunk then
        print("load error: " .. err)
        return
    end
    local ok, result = pcall(chunk)
    if not ok then
        print("run error: " .. tostring(result))
    end
end

function Game.OnSocketMessage(client, cmd, buffer)
    print("socket", cmd, buffer)
end

function Main()
    local generator = Cs.CardGenerator.Instance
    generator.sureOpenCardDataCB = function(...) print("sureOpenCardData", ...) end
    generator.touchCardDataCB = function(...) print("touchCardData", ...) end
end
